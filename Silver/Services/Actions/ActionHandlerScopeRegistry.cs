/*
 * Ties queued action runs to the solution, controller and entity in whose context they were
 * started, so a view can tell which runs belong to it. RunUserAction sets an AsyncLocal scope
 * while the run delegate executes. Register, called while that scope flows, copies it into a
 * shared concurrent map, and Unregister removes it. Both raise OnScopeChanged.
 */
using System.Collections.Concurrent;
using Silver.BusinessEntities;
using Silver.Models.Actions;

namespace Silver.Services
{
    /// <summary>
    /// Remembers the scope (solution, controller, entity) in which each queued run was started.
    /// </summary>
    public static class ActionHandlerScopeRegistry
    {
        private sealed record Scope(string SolutionId, string ControllerName, string EntityName);

        /// <summary>
        /// AsyncLocal makes the scope follow the awaited run delegate and its continuations without
        /// leaking into unrelated concurrent runs.
        /// </summary>
        private static readonly AsyncLocal<Scope?> current = new();
        private static readonly ConcurrentDictionary<ActionHandler, Scope> scopes = new();

        public static event Action<ActionHandler> OnScopeChanged;

        /// <summary>
        /// Runs the action with the given scope as the current one; runs queued inside it are registered with it.
        /// </summary>
        public static async Task RunUserAction(IActionQueueService queue, UserAction userAction, IBusinessEntity data,
            string solutionId, string controllerName, string entityName, Func<Task> run)
        {
            // The previous value is restored in finally, so nested calls see their outer scope
            // again once the inner one ends, even on an exception.
            var previous = current.Value;
            current.Value = new Scope(solutionId, controllerName, entityName);
            try
            {
                await run();
            }
            finally
            {
                current.Value = previous;
            }
        }

        public static void Register(ActionHandler actionHandler)
        {
            // A handler registered outside RunUserAction gets no scope, and IsInScope is then
            // false for it, yet OnScopeChanged still fires.
            if (current.Value is { } scope)
            {
                scopes[actionHandler] = scope;
            }
            OnScopeChanged?.Invoke(actionHandler);
        }

        public static void Unregister(ActionHandler actionHandler)
        {
            scopes.TryRemove(actionHandler, out _);
            OnScopeChanged?.Invoke(actionHandler);
        }

        /// <summary>
        /// All three names compare ordinally ignoring case, and a handler not in the map is never
        /// in scope.
        /// </summary>
        public static bool IsInScope(ActionHandler actionHandler, string solutionId, string controllerName, string entityName)
            => scopes.TryGetValue(actionHandler, out var scope)
                && string.Equals(scope.SolutionId, solutionId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(scope.ControllerName, controllerName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(scope.EntityName, entityName, StringComparison.OrdinalIgnoreCase);
    }
}
