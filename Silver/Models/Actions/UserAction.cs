namespace Silver.Models.Actions
{
    /// <summary>
    /// An action that the user starts from a button on a record of EntityName; its steps run in order.
    /// </summary>
    public class UserAction
    {
        public string ActionId { get; set; }
        public string Name { get; set; }
        public string EntityName { get; set; }
        public ActionRunType ActionRunType { get; set; }
        public bool AllowCancel { get; set; }
        public string? TargetController { get; set; }
        public ButtonStyle ButtonStyle { get; set; } = new();
        public string? VisibilityCondition { get; set; }
        public string? EnableCondition { get; set; }
        public List<BaseAction> Steps { get; set; } = new();
    }

    /// <summary>
    /// Look of an action's button or of a dialog's button.
    /// </summary>
    public class ButtonStyle
    {
        public string ButtonClass { get; set; }
        public string ButtonText { get; set; }
        public string Icon { get; set; } = "";
        public bool IconFirst { get; set; }
        public bool IconOnly { get; set; }
    }

    /// <summary>
    /// Direct runs outside the action queue; the others are queued for the user.
    /// </summary>
    public enum ActionRunType
    {
        Direct,
        SingleUser,
        MultiUser
    }
}
