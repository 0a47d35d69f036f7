/*
 * Awaits the given operation and reports a non-null result as success. Any exception is logged
 * with its message and returned as a failed result instead of being rethrown.
 */
using Microsoft.Extensions.Logging;

namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// Runs the call; an exception or a null value is reported as not succeeded.
    /// </summary>
    public class InteractiveAuthorizationOperations : IInteractiveAuthorizationOperations
    {
        private readonly ILogger<InteractiveAuthorizationOperations> logger;

        public InteractiveAuthorizationOperations(ILogger<InteractiveAuthorizationOperations> logger)
        {
            this.logger = logger;
        }

        public async Task<InteractiveAuthorizationResult<T>> RunAsync<T>(Func<Task<T>> operation)
        {
            try
            {
                var value = await operation();
                // A null result counts as failure but is still returned in Value. For a value type
                // T such as int, value != null is always true, so 0 succeeds.
                return new InteractiveAuthorizationResult<T> { Succeeded = value != null, Value = value };
            }
            catch (Exception e)
            {
                logger.LogError(e, "Operation failed: {Message}", e.Message);
                // Value keeps its default for T.
                return new InteractiveAuthorizationResult<T> { Succeeded = false };
            }
        }
    }
}
