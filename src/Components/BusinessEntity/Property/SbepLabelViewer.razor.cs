/*
 * Renders the label of a business entity property as a div that carries a required class when the
 * property is required. Inside it are an edit button linking to the label editor for that
 * property, the translated label text, and an optional icon. The entity name comes from the
 * cascaded SilverBc's main business entity, so the component needs that cascading value to render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Components.General;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    /// <summary>
    /// Represents a SBEP label viewer component for Silver Blazor applications.
    /// </summary>
    public class SbepLabelViewer : SilverSolutionComponentBase
    {
        /// <summary>
        /// Inject the <see cref="IAppState"/> service into the component.
        /// </summary>
        [Inject]
        private IAppState appState { get; set; } = null!;

        /// <summary>
        /// Gets or sets the businessEntityProperty.
        /// </summary>
        /// <value>
        /// The businessEntityProperty.
        /// </value>
        [Parameter]
        public BusinessEntityProperty Sbep { get; set; } = null!;

        /// <summary>
        /// Gets or sets the SilverBc.
        /// </summary>
        /// <value>
        /// The SilverBc.
        /// </value>
        [CascadingParameter(Name = "SilverBc")]
        public SilverBusinessController SilverBc { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The "required" class is added only for required properties. Otherwise the class
            // string just contains a doubled space, which HTML class parsing ignores.
            string requiredCss = Sbep.Required ? "required" : "";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "label " + requiredCss + " d-flex");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex align-items-center");

            // The main entity's configured name is used both in the button title and in the editor
            // link.
            var entityName = SilverBc.MainBusinessEntity.Configuration.Name;
            builder.OpenComponent<EditButton>(4);
            builder.AddComponentParameter(5, "BtnCss", "btn-sm");
            builder.AddComponentParameter(6, "Title", "Edit " + entityName + " Property");
            // The path combines the solution ID, the entity name and the property's base mapping
            // name, for example /Editor/{ID}/BusinessEntities/Customer/Properties/Name/Label.
            builder.AddComponentParameter(7, "Link", $"/Editor/{Solution.Configuration.ID}/BusinessEntities/{entityName}/Properties/{Sbep.BaseMappingBaseEntityPropertyName}/Label");
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddContent(9, appState.Translate(Sbep.Mapping.Label.LabelText));

            var icon = Sbep.Mapping.Label.Icon;
            // The span is emitted only when an icon is configured, and the icon value is used
            // directly as the class of the i element.
            if (icon != null)
            {
                builder.OpenElement(10, "span");
                builder.AddAttribute(11, "class", "ml-1");
                builder.OpenElement(12, "i");
                builder.AddAttribute(13, "class", icon);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
