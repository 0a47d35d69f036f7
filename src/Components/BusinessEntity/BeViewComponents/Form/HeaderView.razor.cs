using Silver.Blazor.ExtendedServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    /// <summary>
    /// Shows a section header above a group of fields in the record form.
    /// </summary>
    public class HeaderView : SilverSolutionComponentBase
    {
        [Parameter]
        public string Header { get; set; }

        [Inject]
        IAppState appState { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "beview-form-header");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "Header");
            __builder.AddContent(4, Header);
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
