/*
 * Contract for checks and calls tied to business controllers. The four Evaluate methods answer
 * whether a controller may create, read, update or delete a given record. ValidateHideFromUi works
 * on one property of a record. RunMethodCaller runs a MethodAction, with or without an evaluation
 * context, and returns a ReturnAction of type T.
 */
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;

namespace Silver.Services
{
    /// <summary>
    /// Rights of a controller on a record, UI hiding of properties, and solution methods.
    /// </summary>
    public interface IMethodEvaluator
    {
        Task<bool> EvaluateCreate(SilverBusinessController bc, IBusinessEntity data);
        Task<bool> EvaluateRetrieve(SilverBusinessController bc, IBusinessEntity data);
        Task<bool> EvaluateUpdate(SilverBusinessController bc, IBusinessEntity data);
        Task<bool> EvaluateDelete(SilverBusinessController bc, IBusinessEntity data);
        Task ValidateHideFromUi(IBusinessEntity entity, BusinessEntityProperty sbep);
        Task<T> RunMethodCaller<T>(IMethodEvaluationContext context, MethodAction methodAction, string caller) where T : ReturnAction;
        Task<T> RunMethodCaller<T>(MethodAction methodAction, string caller) where T : ReturnAction;
    }
}
