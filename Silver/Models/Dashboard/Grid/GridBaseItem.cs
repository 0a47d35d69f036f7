using System.Text.Json.Serialization;

namespace Silver.Models.Dashboard.Grid
{
    /// <summary>
    /// A tile of a grid layout, placed by its grid lines; "$type" names its kind in JSON.
    /// </summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "$type")]
    [JsonDerivedType(typeof(GridEmbeddedItem), "Embedded")]
    [JsonDerivedType(typeof(GridTextItem), "Text")]
    [JsonDerivedType(typeof(GridBusinessEntityItem), "BusinessEntity")]
    [JsonDerivedType(typeof(GridSubControllerItem), "SubController")]
    [JsonDerivedType(typeof(GridManageButtonsItem), "ManageButtons")]
    [JsonDerivedType(typeof(GridUserActionsItem), "UserActions")]
    [JsonDerivedType(typeof(GridRequiredFieldVisibilityItem), "RequiredFieldVisibility")]
    [JsonDerivedType(typeof(GridVisibilitySliderItem), "VisibilitySlider")]
    [JsonDerivedType(typeof(GridTableTypeSwitchItem), "TableTypeSwitch")]
    [JsonDerivedType(typeof(GridUserActionQueueListItem), "UserActionQueueList")]
    [JsonDerivedType(typeof(GridBusinessControllerTitleItem), "BusinessControllerTitle")]
    [JsonDerivedType(typeof(GridBusinessEntityTitleItem), "BusinessEntityTitle")]
    [JsonDerivedType(typeof(GridHeaderBarItem), "HeaderBar")]
    [JsonDerivedType(typeof(GridReplyItem), "Reply")]
    public abstract class GridBaseItem
    {
        public int RowStart { get; set; }
        public int RowEnd { get; set; }
        public int ColumnStart { get; set; }
        public int ColumnEnd { get; set; }
        public string Title { get; set; } = "";
        public GridItemStyle Style { get; set; } = new() { Class = "" };
    }

    /// <summary>
    /// CSS class of a tile (a template).
    /// </summary>
    public class GridItemStyle
    {
        public string Class { get; set; }
    }

    /// <summary>
    /// A solution method whose returned values fill a tile's templates.
    /// </summary>
    public class MethodAction
    {
        public string? MethodName { get; set; }
        public bool IsActive { get; set; }
    }

    public enum GridSubControllerViewType
    {
        Stack,
        Extended,
        Accordion,
        Tabs
    }

    public enum Orientation
    {
        Row,
        Column
    }
}
