/*
 * Renders the entity's display text as a level-three heading inside a title container, reading Sbe
 * on each render and keeping no state of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessEntities;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public class BusinessEntityDisplayText :SilverSolutionComponentBase
{
    [Parameter] public SilverBusinessEntity Sbe { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "title-container");
        builder.OpenElement(2, "h3");
        builder.AddContent(3, Sbe.Data.DisplayText);
        builder.CloseElement();
        builder.CloseElement();
    }
}
