/*
 * Renders a single header text inside two nested divs, the outer beview-form-header and the inner
 * Header; BeViewForm places one above each named property group.
 */
using Silver.Blazor.ExtendedServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    public class HeaderView : SilverSolutionComponentBase
    {
        [Parameter]
        public string Header { get; set; }

        [Inject]
        IAppState appState { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "beview-form-header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "Header");
            builder.AddContent(4, Header);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
