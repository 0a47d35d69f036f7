namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// Runs a call on behalf of the signed-in user and reports whether it gave a value.
    /// </summary>
    public interface IInteractiveAuthorizationOperations
    {
        Task<InteractiveAuthorizationResult<T>> RunAsync<T>(Func<Task<T>> operation);
    }

    /// <summary>
    /// The outcome of a call run through IInteractiveAuthorizationOperations.
    /// </summary>
    public class InteractiveAuthorizationResult<T>
    {
        public bool Succeeded { get; set; }
        public T Value { get; set; }
    }
}
