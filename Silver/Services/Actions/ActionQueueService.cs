/*
 * Keeps each user's running queued actions in lists keyed by user name, all guarded by one lock.
 * Enqueue wraps a run in a handler and adds it. Complete removes it and, when the user's list
 * empties, drops the entry and raises OnUserDebounceCompletion before OnActionHandlerCompleted.
 * Events are raised after the lock is released, so subscribers can call back into the service.
 */
using Silver.BusinessEntities;
using Silver.Models.Actions;

namespace Silver.Services.Implementation
{
    /// <summary>
    /// Queued runs of all users under one lock; InQueueActions gives a copy, safe to enumerate.
    /// </summary>
    public class ActionQueueService : IActionQueueService
    {
        private readonly object sync = new();
        private readonly Dictionary<string, List<ActionHandler>> queue = new();

        public event Action<ActionHandler> OnActionHandlerStarted;
        public event Action<ActionHandler> OnActionHandlerCompleted;
        public event Action<string> OnUserDebounceCompletion;

        public Dictionary<string, List<ActionHandler>> InQueueActions
        {
            get
            {
                lock (sync)
                {
                    // Copies the dictionary and each list, so callers can enumerate while runs are
                    // added or removed; the handler objects themselves are shared with the queue.
                    return queue.ToDictionary(q => q.Key, q => q.Value.ToList());
                }
            }
        }

        public ActionHandler Enqueue(SilverUser user, UserAction userAction, IBusinessEntity businessEntity, CancellationTokenSource cancellation)
        {
            // StartedAt is local time, and DisplayLabel is null when no record is given.
            var actionHandler = new ActionHandler
            {
                UserAction = userAction,
                User = user,
                StartedAt = DateTime.Now,
                BusinessEntity = businessEntity,
                DisplayLabel = businessEntity?.DisplayText,
                Cancellation = cancellation
            };
            lock (sync)
            {
                // The key is CurrentUserName, so two SilverUser objects with the same name share
                // one list.
                if (!queue.TryGetValue(user.CurrentUserName, out var handlers))
                {
                    queue[user.CurrentUserName] = handlers = new List<ActionHandler>();
                }
                handlers.Add(actionHandler);
            }
            OnActionHandlerStarted?.Invoke(actionHandler);
            return actionHandler;
        }

        /// <summary>
        /// Removes the handler; the user's entry goes with its last handler. A second call does nothing.
        /// </summary>
        public void Complete(ActionHandler actionHandler)
        {
            bool userDone;
            lock (sync)
            {
                var user = actionHandler.User.CurrentUserName;
                // A handler that is not queued returns without raising any event. For example,
                // CancelAction completes the handler, so the later Complete in the run's finally
                // raises nothing a second time.
                if (!queue.TryGetValue(user, out var handlers) || !handlers.Remove(actionHandler))
                {
                    return;
                }
                // The user's entry is removed only when this was its last handler; only then does
                // the debounce event fire.
                userDone = handlers.Count == 0 && queue.Remove(user);
            }
            if (userDone)
            {
                OnUserDebounceCompletion?.Invoke(actionHandler.User.CurrentUserName);
            }
            OnActionHandlerCompleted?.Invoke(actionHandler);
        }

        public Task<List<ActionHandler>> GetUsersActiveActions(SilverUser user, string actionId, string entityKey)
        {
            lock (sync)
            {
                // Matches by action id and by the record key's text; a handler with no record
                // matches only a null entityKey.
                var handlers = queue.TryGetValue(user.CurrentUserName, out var list)
                    ? list.Where(h => h.UserAction.ActionId == actionId && h.BusinessEntity?.KeyProperty.ValueToString == entityKey).ToList()
                    : new List<ActionHandler>();
                return Task.FromResult(handlers);
            }
        }

        public async Task CancelAction(ActionHandler actionHandler)
        {
            await actionHandler.CancelAsync();
            // Cancellation is requested first, then the handler leaves the queue at once, without
            // waiting for the run to notice the token.
            Complete(actionHandler);
        }

        /// <summary>
        /// Nothing to clean: a handler leaves the queue as it completes (Complete).
        /// </summary>
        public Task CleanCompletedTasks() => Task.CompletedTask;
    }
}
