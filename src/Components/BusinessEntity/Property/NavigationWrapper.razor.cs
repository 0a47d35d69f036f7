using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.BusinessEntities;
using Silver.Services;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    /// <summary>
    /// Represents a navigation wrapper component for Silver Blazor applications.
    /// </summary>
    public class NavigationWrapper : SilverSolutionComponentBase
    {
        [Inject]
        private IValueEvaluatorService valueEvaluatorService { get; set; } = null!;

        // State to hold the processed navigation URL
        private string? navigationUrl;

        /// <summary>
        /// Gets or sets a value indicating whether the navigation wrapper is disabled.
        /// </summary>
        [CascadingParameter(Name = "DisableNavigationWrapper")]
        public bool DisableNavigationWrapper { get; set; }

        /// <summary>
        /// Gets or sets the child content of the component.
        /// </summary>
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the business entity associated with the component.
        /// </summary>
        [Parameter]
        public IBusinessEntity? BusinessEntity { get; set; }

        /// <summary>
        /// Gets or sets the business entity property.
        /// </summary>
        [Parameter]
        public BusinessEntityProperty BusinessEntityProperty { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // When disabled or when no URL was produced, the child content renders bare with no
            // anchor around it.
            if (DisableNavigationWrapper || string.IsNullOrEmpty(navigationUrl))
            {
                builder.AddContent(4, ChildContent);
                return;
            }

            builder.OpenElement(0, "a");
            // Stops the click bubbling up, so clicking the link does not also fire onclick
            // handlers on enclosing elements, such as a clickable row.
            builder.AddEventStopPropagationAttribute(1, "onclick", true);
            builder.AddAttribute(2, "href", navigationUrl);
            builder.AddContent(3, ChildContent);
            builder.CloseElement();
        }

        /// <summary>
        /// Invoked each time the component's parameters have been set.
        /// This method ensures that the navigation URL is processed correctly by evaluating any dynamic parameters.
        /// </summary>
        protected override Task OnParametersSetAsync()
        {
            // Reset first so a URL from earlier parameters never survives once the template is
            // removed or the wrapper is disabled.
            navigationUrl = null;
            // BusinessEntityProperty and its Mapping.Label are dereferenced without checks, so
            // they must be supplied.
            if (!DisableNavigationWrapper && !string.IsNullOrEmpty(BusinessEntityProperty.Mapping.Label.NavigationUrl))
            {
                // Evaluate the URL template with the current BusinessEntity
                string parameterizedUrl = valueEvaluatorService.GetParameterValue(BusinessEntityProperty.Mapping.Label.NavigationUrl, BusinessEntity);

                // Ensure the evaluated URL is properly encoded to avoid invalid URIs
                navigationUrl = Uri.EscapeUriString(parameterizedUrl);
            }

            return base.OnParametersSetAsync();
        }
    }
}
