namespace Silver.Models.Actions
{
    /// <summary>
    /// Steps that run when a record of EntityName is created, changed or deleted.
    /// </summary>
    public class EventAction
    {
        public string EntityName { get; set; }
        public EventActionType EventType { get; set; }
        public List<BaseAction> Steps { get; set; } = new();
    }

    public enum EventActionType
    {
        OnCreate,
        OnChange,
        OnDelete
    }
}
