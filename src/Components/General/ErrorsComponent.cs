/*
 * Renders each error's Message as an item of a list inside a danger alert, and renders nothing
 * when Errors is null or empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Core;

namespace Silver.Blazor.Components.General
{
    /// <summary>
    /// Lists error messages; renders nothing when there are none.
    /// </summary>
    public class ErrorsComponent : SilverSolutionComponentBase
    {
        [Parameter] public Errors Errors { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Errors == null || Errors.Count == 0)
            {
                return;
            }
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "alert alert-danger errors-component");
            builder.OpenElement(2, "ul");
            builder.AddAttribute(3, "class", "mb-0");
            // Every list item reuses sequence numbers 4 and 5, as Blazor expects for markup
            // produced by one source location in a loop. Without a key, items are matched by
            // position when the list changes.
            foreach (var error in Errors)
            {
                builder.OpenElement(4, "li");
                builder.AddContent(5, error.Message);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
