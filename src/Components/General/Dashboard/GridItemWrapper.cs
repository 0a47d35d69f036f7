/*
 * Wraps one dashboard item in a div that is placed on the CSS grid by the row and column bounds of
 * BaseItem. With a non-empty Title, a fixed 50px title bar and a child-content div hold the
 * content. Without a title, ChildContent goes straight into the outer div.
 */
namespace Silver.Blazor.Components.General.Dashboard;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Models.Dashboard.Grid;

/// <summary>
/// Places one dashboard item on the CSS grid with the given class and, when the title is not
/// empty, a title bar above the child content.
/// </summary>
public class GridItemWrapper : SilverSolutionComponentBase
{
    [Parameter] public GridBaseItem BaseItem { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // A null CssClass concatenates as empty, which leaves a double space between the fixed
        // classes.
        builder.AddAttribute(1, "class", "grid-layout-item " + CssClass + " position-relative");
        // BaseItem must be set, or reading its bounds throws. With RowStart 1 and RowEnd 3 the
        // item spans two grid rows.
        builder.AddAttribute(2, "style", $"grid-row-start:{BaseItem.RowStart};grid-row-end:{BaseItem.RowEnd};grid-column-start:{BaseItem.ColumnStart};grid-column-end:{BaseItem.ColumnEnd};");
        if (!string.IsNullOrEmpty(Title))
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "title");
            builder.AddAttribute(5, "style", "height:50px;");
            builder.AddContent(6, Title);
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "child-content");
            builder.AddContent(9, ChildContent);
            builder.CloseElement();
        }
        else
        {
            // This branch uses its own sequence number, 10, which is distinct from the titled
            // branch's 3 to 9, so Blazor's diff can tell the two layouts apart.
            builder.AddContent(10, ChildContent);
        }
        builder.CloseElement();
    }
}
