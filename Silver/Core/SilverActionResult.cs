namespace Silver.Core
{
    /// <summary>
    /// Outcome of an operation, with the object it produced.
    /// </summary>
    public class SilverActionResult
    {
        public SilverActionsResults Result { get; set; }
        public object? ResultObject { get; set; }

        public enum SilverActionsResults
        {
            Success,
            Cancel,
            Cancelled,
            Failed
        }
    }
}
