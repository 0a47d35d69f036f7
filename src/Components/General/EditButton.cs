/*
 * Renders a pen-icon link to Link, with Title as its tooltip, only while the cascaded edit state
 * is in designer mode.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.General
{
    /// <summary>
    /// A link to the configuration editor, shown only in designer mode.
    /// </summary>
    public class EditButton : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState? SbeEditState { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string Link { get; set; }
        [Parameter] public string BtnCss { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A missing cascaded state compares as null rather than true, so nothing renders
            // outside an edit state.
            if (SbeEditState?.DesignerMode != true)
            {
                return;
            }
            builder.OpenElement(0, "a");
            // A null BtnCss leaves only a trailing space in the class list.
            builder.AddAttribute(1, "class", "btn btn-link edit-button " + BtnCss);
            builder.AddAttribute(2, "href", Link);
            builder.AddAttribute(3, "title", Title);
            builder.AddMarkupContent(4, "<i class=\"fas fa-pen\"></i>");
            builder.CloseElement();
        }
    }
}
