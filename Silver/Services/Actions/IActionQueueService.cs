/*
 * Contract for the shared queue of running user actions. Handlers are added with Enqueue and
 * removed with Complete or CancelAction. The events report each start, each completion, and the
 * moment a user has no running action left. InQueueActions maps user names to their handlers.
 */
using Silver.BusinessEntities;
using Silver.Models.Actions;

namespace Silver.Services
{
    /// <summary>
    /// The queued user action runs of all users, keyed by user name.
    /// </summary>
    public interface IActionQueueService
    {
        event Action<ActionHandler> OnActionHandlerStarted;
        event Action<ActionHandler> OnActionHandlerCompleted;
        event Action<string> OnUserDebounceCompletion;

        Dictionary<string, List<ActionHandler>> InQueueActions { get; }
        ActionHandler Enqueue(SilverUser user, UserAction userAction, IBusinessEntity businessEntity, CancellationTokenSource cancellation);
        void Complete(ActionHandler actionHandler);
        Task<List<ActionHandler>> GetUsersActiveActions(SilverUser user, string actionId, string entityKey);
        Task CancelAction(ActionHandler actionHandler);
        Task CleanCompletedTasks();
    }
}
