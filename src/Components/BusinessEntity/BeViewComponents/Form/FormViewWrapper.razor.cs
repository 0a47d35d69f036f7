/*
 * Wraps the Child fragment in markup chosen by the app-wide form view mode. Table and Compact nest
 * it inside a table-wrapper div, a table-view table and a tbody, so Child is expected to emit
 * table rows. List puts it in a plain form-wrapper div. A mode outside these cases renders
 * nothing, not even Child.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Services;
using System.Collections.Generic;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    public class FormViewWrapper : SilverSolutionComponentBase
    {
        [Inject] IAppState appState { get; set; }

        [Parameter]
        public RenderFragment Child { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The mode is read only while rendering, and this component does not subscribe to app
            // state changes. A new mode therefore appears when the component next renders for some
            // other reason.
            switch (appState.FormView)
            {
                case FormViewMode.Table:
                case FormViewMode.Compact:
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "class", "table-wrapper");
                    builder.OpenElement(2, "table");
                    builder.AddAttribute(3, "class", "table-view");
                    builder.OpenElement(4, "tbody");
                    builder.AddContent(5, Child);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    break;
                case FormViewMode.List:
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "form-wrapper");
                    builder.AddContent(8, Child);
                    builder.CloseElement();
                    break;
            }
        }
    }
}
