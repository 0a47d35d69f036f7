namespace Silver.Blazor.Components.General.Dashboard;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

/// <summary>
/// Renders a configured HTML template as markup.
/// </summary>
public class DynamicHtmlViewer : SilverSolutionComponentBase
{
    [Parameter] public string Template { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, Template ?? "");
    }
}
