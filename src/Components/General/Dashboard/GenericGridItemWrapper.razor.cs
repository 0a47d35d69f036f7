/*
 * Renders one dashboard grid cell as a div placed by the item's row and column bounds, with an
 * optional 50px title bar above the child content. Before each render, the title and extra CSS
 * class are resolved as string parameters against the cascaded entity edit state's data, so both
 * may hold values taken from that data.
 */
namespace Silver.Blazor.Components.General.Dashboard;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Dashboard.Grid;
using Silver.Models.SilverModels;
using Silver.Services;


public class GenericGridItemWrapper : SilverSolutionComponentBase
{

    [CascadingParameter(Name = "SbeEditState")] public SbeEditState? SbeEditState { get; set; }
    [Inject]
    private IValueEvaluatorService valEvaluator { get; set; }
    [Parameter]
    public GridBaseItem BaseItem { get; set; }
    [Parameter]
    public RenderFragment ChildContent { get; set; }
    private string title;

    private string css;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // A null css still concatenates, leaving a double space; css "wide" gives
        // "grid-layout-item wide position-relative".
        builder.AddAttribute(1, "class", "grid-layout-item " + css + " position-relative");
        // With RowStart 2 and RowEnd 4 this yields grid-row-start:2 and grid-row-end : 4, and the
        // columns follow the same pattern.
        builder.AddAttribute(2, "style", "\n                 grid-row-start:" + BaseItem.RowStart.ToString() + ";\n                 grid-row-end : " + BaseItem.RowEnd.ToString() + ";\n                 grid-column-start:" + BaseItem.ColumnStart.ToString() + ";\n                 grid-column-end:" + BaseItem.ColumnEnd.ToString() + ";");
        // With no title, the child content goes straight into the cell, without the child-content
        // div.
        if (!string.IsNullOrEmpty(title))
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "title");
            builder.AddAttribute(5, "style", "height:50px;");
            builder.AddContent(6, title);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "child-content");
            builder.AddContent(10, ChildContent);
            builder.CloseElement();
        }
        else
        {
            builder.AddContent(11, ChildContent);
        }
        builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync()
    {
        title = GetParameterValue(BaseItem.Title);
        css = GetParameterValue(BaseItem.Style.Class);
    }
    /// <summary>
    /// SbeEditState is dereferenced without a check, so the cascading value must be supplied.
    /// </summary>
    private string GetParameterValue(string value)
    {
        return valEvaluator.GetParameterValue(new SilverParameter()
        {
            Value = value,
            ParameterType = SilverParameterType.String
        }, SbeEditState.Sbe.Data);


    }

}
