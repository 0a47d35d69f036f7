/*
 * Answers create, retrieve, update and delete checks from the business controller's configured
 * rights, and runs a named solution method by filling in its return templates. RunMethodCaller
 * finds the method by name in the solution from ISolutionService. It substitutes property
 * placeholders from the context's record through IValueEvaluatorService, then tries IMathService
 * on each result. It keeps the computed value when that succeeds and the substituted text
 * otherwise.
 */
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;

namespace Silver.Services.Implementation
{
    /// <summary>
    /// Rights come from the controller's configuration; a method returns its templates evaluated on the
    /// record and computed when they are arithmetic.
    /// </summary>
    public class MethodEvaluator : IMethodEvaluator
    {
        private readonly ISolutionService solutionService;
        private readonly IValueEvaluatorService valueEvaluator;
        private readonly IMathService mathService;

        public MethodEvaluator(ISolutionService solutionService, IValueEvaluatorService valueEvaluator, IMathService mathService)
        {
            this.solutionService = solutionService;
            this.valueEvaluator = valueEvaluator;
            this.mathService = mathService;
        }

        public Task<bool> EvaluateCreate(SilverBusinessController bc, IBusinessEntity data) => Task.FromResult(bc.Configuration.Rights.Create);

        public Task<bool> EvaluateRetrieve(SilverBusinessController bc, IBusinessEntity data) => Task.FromResult(bc.Configuration.Rights.Retrieve);

        public Task<bool> EvaluateUpdate(SilverBusinessController bc, IBusinessEntity data) => Task.FromResult(bc.Configuration.Rights.Update);

        public Task<bool> EvaluateDelete(SilverBusinessController bc, IBusinessEntity data) => Task.FromResult(bc.Configuration.Rights.Delete);

        /// <summary>
        /// Only ever sets HideFromUI to true from the mapping; a flag already set on the property
        /// is never cleared here.
        /// </summary>
        public Task ValidateHideFromUi(IBusinessEntity entity, BusinessEntityProperty sbep)
        {
            if (sbep.Mapping.HideFromUI)
            {
                sbep.HideFromUI = true;
            }
            return Task.CompletedTask;
        }

        public Task<T> RunMethodCaller<T>(MethodAction methodAction, string caller) where T : ReturnAction
            => RunMethodCaller<T>(null, methodAction, caller);

        public Task<T> RunMethodCaller<T>(IMethodEvaluationContext context, MethodAction methodAction, string caller) where T : ReturnAction
        {
            // A null or inactive action, or a name with no matching method, yields a null result
            // rather than an exception; with duplicate names the first match wins.
            var method = methodAction is { IsActive: true }
                ? solutionService.GetSolution().Methods.FirstOrDefault(m => m.Name == methodAction.MethodName)
                : null;
            if (method == null)
            {
                return Task.FromResult<T>(null);
            }
            // Only a BusinessEntityMethodEvaluatorContext supplies a record; with a null or other
            // context the record is null and property placeholders become empty text.
            var record = (context as BusinessEntityMethodEvaluatorContext)?.BusinessEntity;
            var values = new Dictionary<string, object?>();
            // A null Returns is treated as empty, giving an empty Values dictionary.
            foreach (var (name, template) in method.Returns ?? new())
            {
                var text = valueEvaluator.GetParameterValue(template, record);
                var computed = mathService.CalculateExpression(text);
                // With Qty 3, template "{BusinessEntityProperty:Qty}*2" becomes "3*2" and is
                // stored as 6; text such as "abc" fails to compute and is stored unchanged.
                values[name] = computed.Result == SilverActionResult.SilverActionsResults.Success ? computed.ResultObject : text;
            }
            ReturnAction result = new ReturnAction { Values = values };
            // The cast works only when T is ReturnAction itself; for a derived T it throws
            // InvalidCastException.
            return Task.FromResult((T)result);
        }
    }
}
