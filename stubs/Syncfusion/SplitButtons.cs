// Stand-in for the outside library Syncfusion.Blazor (not served by any registry): button groups.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.SplitButtons
{
    public enum SelectionMode { Single, Multiple }

    public class SfButtonGroup : ComponentBase
    {
        /// <summary>
        /// Mode is ignored here, whereas Syncfusion's group toggles button selection itself in
        /// Single or Multiple mode.
        /// </summary>
        [Parameter] public SelectionMode Mode { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sf-button-group btn-group");
            builder.AddAttribute(2, "role", "group");
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }
    }

    /// <summary>A group button; the caller decides Selected, shown as the active state.</summary>
    public class ButtonGroupButton : ComponentBase
    {
        [Parameter] public bool Selected { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> onclick { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-outline-secondary" + (Selected ? " active" : ""));
            builder.AddAttribute(3, "aria-pressed", Selected ? "true" : "false");
            builder.AddAttribute(4, "onclick", onclick);
            builder.AddContent(5, ChildContent);
            builder.CloseElement();
        }
    }
}
