using Silver.BusinessEntities;

namespace Silver.Services
{
    /// <summary>
    /// What a solution method runs on.
    /// </summary>
    public interface IMethodEvaluationContext
    {
    }

    /// <summary>
    /// A method run on one record.
    /// </summary>
    public class BusinessEntityMethodEvaluatorContext : IMethodEvaluationContext
    {
        public BusinessEntityMethodEvaluatorContext(IBusinessEntity businessEntity)
        {
            BusinessEntity = businessEntity;
        }

        public IBusinessEntity BusinessEntity { get; }
    }
}
