/*
 * Contract for running user and event actions. GetUserActions, the visibility and enable checks
 * and RunUserAction serve a record's action buttons, while RunEventAction applies an entity's
 * event actions. Steps that need the user raise the request events, passing a TaskCompletionSource
 * to complete with the answer and the run's CancellationTokenSource. OnLoading reports a run
 * starting (true) and ending (false), with the action's name and the caller's state id.
 */
using Silver.Application;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models.Actions;

namespace Silver.Services
{
    /// <summary>
    /// Runs user and event actions; the requests that need the user are raised as events answered through their TaskCompletionSource.
    /// </summary>
    public interface IActionService
    {
        event Action<AlertAction, TaskCompletionSource<bool>, CancellationTokenSource> OnConfirmActionRequest;
        event Action<string, InputAction, TaskCompletionSource<bool>, CancellationTokenSource> OnInputActionRequest;
        event Action<string, SilverActionRequest, TaskCompletionSource<SilverActionResult>, CancellationTokenSource> OnSbeFormSubmit;
        event Action<Guid, string, byte[], TaskCompletionSource<bool>, CancellationTokenSource> OnDownloadFile;
        event Action<bool, string, Guid, CancellationTokenSource> OnLoading;

        List<UserAction> GetUserActions(SilverSolution solution, string entityName);
        Task<bool> EvaluateUserActionVisibility(SilverSolution solution, UserAction userAction, IBusinessEntity data);
        Task<bool> EvaluateUserActionEnable(SilverSolution solution, UserAction userAction, IBusinessEntity data);
        Task<SilverActionResult> RunUserAction(SilverSolution solution, UserAction userAction, IBusinessEntity data, Guid stateId);
        Task RunEventAction(SilverSolution solution, SilverBusinessEntity sbe, EventActionType eventType);
    }
}
