namespace Silver.Models.Actions
{
    /// <summary>
    /// Waits before the next step.
    /// </summary>
    public class DelayAction : BaseAction
    {
        public int Milliseconds { get; set; }
    }
}
