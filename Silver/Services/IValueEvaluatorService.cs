using Silver.BusinessEntities;
using Silver.Models.Actions;
using Silver.Models.SilverModels;

namespace Silver.Services
{
    /// <summary>
    /// Fills templates: {BusinessEntityProperty:Name} from a record, {Local:Var.Name} from an action's
    /// local record, {Return:Name} from a method's returned values.
    /// </summary>
    public interface IValueEvaluatorService
    {
        string GetParameterValue(string value, IBusinessEntity businessEntity);
        string GetParameterValue(SilverParameter parameter, IBusinessEntity businessEntity);
        string GetParameterValue(string value, ReturnAction returnAction);
        string GetParameterValue(string value, BaseAction action);
    }
}
