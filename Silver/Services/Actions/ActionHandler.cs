using Silver.BusinessEntities;
using Silver.Models.Actions;

namespace Silver.Services
{
    /// <summary>
    /// One queued run of a user action on a record.
    /// </summary>
    public class ActionHandler
    {
        public UserAction UserAction { get; set; }
        public SilverUser User { get; set; }
        public DateTime StartedAt { get; set; }
        public IBusinessEntity BusinessEntity { get; set; }
        public string DisplayLabel { get; set; }
        public CancellationTokenSource Cancellation { get; set; }

        /// <summary>
        /// Cancels inline and returns a completed task.
        /// </summary>
        public Task CancelAsync()
        {
            Cancellation.Cancel();
            return Task.CompletedTask;
        }
    }
}
