namespace Silver.Models.Dashboard.Grid
{
    /// <summary>
    /// HTML tile: Source is a template, completed by the selected method's result.
    /// </summary>
    public class GridEmbeddedItem : GridBaseItem
    {
        public string Source { get; set; }
        public MethodAction SourceMethodAction { get; set; } = new();

        public bool IsMethodSelected() => !string.IsNullOrEmpty(SourceMethodAction?.MethodName);
    }

    /// <summary>
    /// Text tile: TextValue is a template, completed by the selected method's result.
    /// </summary>
    public class GridTextItem : GridBaseItem
    {
        public string TextValue { get; set; }
        public MethodAction SourceMethodAction { get; set; } = new();

        public bool IsMethodSelected() => !string.IsNullOrEmpty(SourceMethodAction?.MethodName);
    }

    /// <summary>
    /// The record form, optionally with sub-controller tabs.
    /// </summary>
    public class GridBusinessEntityItem : GridBaseItem
    {
        public string? TemplateId { get; set; }
        public bool IncludeSubControllers { get; set; }
    }

    /// <summary>
    /// Sub controllers (all, or those whose Id is selected) in one view type.
    /// </summary>
    public class GridSubControllerItem : GridBaseItem
    {
        public GridSubControllerViewType SubControllersViewType { get; set; }
        public Orientation Orientation { get; set; }
        public List<string>? SelectedSubControllers { get; set; }
    }

    public class GridManageButtonsItem : GridBaseItem
    {
        public Orientation Orientation { get; set; }
    }

    /// <summary>
    /// User action buttons (all, or those whose ActionId is selected).
    /// </summary>
    public class GridUserActionsItem : GridBaseItem
    {
        public Orientation Orientation { get; set; }
        public List<string>? SelectedUserActions { get; set; }
    }

    public class GridRequiredFieldVisibilityItem : GridBaseItem
    {
    }

    public class GridVisibilitySliderItem : GridBaseItem
    {
    }

    public class GridTableTypeSwitchItem : GridBaseItem
    {
    }

    public class GridUserActionQueueListItem : GridBaseItem
    {
    }

    public class GridBusinessControllerTitleItem : GridBaseItem
    {
    }

    public class GridBusinessEntityTitleItem : GridBaseItem
    {
    }

    public class GridHeaderBarItem : GridBaseItem
    {
    }

    public class GridReplyItem : GridBaseItem
    {
    }
}
