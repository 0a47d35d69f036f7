/*
 * Shows each error message in the Errors parameter as a danger-styled item in a Bootstrap list
 * group. Nothing at all is rendered when Errors is null or empty, not even the list element.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    public class ErrorsView : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState EditState { get; set; }

        [Parameter]
        public Errors Errors { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Errors != null && Errors.Count > 0)
            {
                builder.OpenElement(0, "ul");
                builder.AddAttribute(1, "class", "list-group");
                // Only each error's Message is shown, in the collection's enumeration order.
                foreach (var error in Errors)
                {
                    builder.OpenElement(2, "li");
                    builder.AddAttribute(3, "class", "list-group-item list-group-item-danger");
                    builder.AddContent(4, error.Message);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
    }
}
