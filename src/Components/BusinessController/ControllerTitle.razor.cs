/*
 * Renders a business controller's header. It shows a row with an edit link to the main business
 * entity's security editor, then a title block. The title block's anchor holds the controller's
 * optional icon and the entity's UI name, followed by a second edit link to the entity editor
 * itself. All values are read from the cascaded controller and the solution's configuration ID at
 * render time.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;

namespace Silver.Blazor.Components.BusinessController
{
	public class ControllerTitle : SilverSolutionComponentBase
	{
		[CascadingParameter(Name = "SilverBc")] public SilverBusinessController SilverBc { get; set; }
		[CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "d-flex ms-3 me-3");
			builder.OpenComponent<EditButton>(2);
			builder.AddComponentParameter(3, "Title", "Edit " + SilverBc.MainBusinessEntity.Configuration.Name + " BusinessEntity security");
			// Both editor links follow /Editor/{solution ID}/BusinessEntities/{entity name}; this
			// one adds /Security, so an entity named Order gives
			// .../BusinessEntities/Order/Security.
			builder.AddComponentParameter(4, "Link", $"/Editor/{Solution.Configuration.ID}/BusinessEntities/{SilverBc.MainBusinessEntity.Configuration.Name}/Security");
			builder.CloseComponent();
			builder.CloseElement();
			builder.AddMarkupContent(5, "\n\n\n");
			builder.OpenElement(6, "div");
			builder.AddAttribute(7, "class", "title-container");
			builder.OpenElement(8, "a");
			builder.AddAttribute(9, "class", "control-title");
			// The controller's name is used as a relative href, and a null name becomes an empty
			// string.
			builder.AddAttribute(10, "href", SilverBc.Configuration.Name ?? "");
			// Without an icon the anchor holds just the heading.
			if (SilverBc.Configuration.Icon != null)
			{
				builder.OpenElement(11, "i");
				builder.AddAttribute(12, "class", SilverBc.Configuration.Icon + " control-icon");
				builder.CloseElement();
			}
			builder.OpenElement(13, "h3");
			builder.AddContent(14, SilverBc.MainBusinessEntity.Configuration.UiName);
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(15, "\n    ");
			builder.OpenComponent<EditButton>(16);
			builder.AddComponentParameter(17, "Title", "Edit " + SilverBc.MainBusinessEntity.Configuration.Name + " BusinessEntity");
			builder.AddComponentParameter(18, "Link", "/Editor/" + Solution.Configuration.ID + "/BusinessEntities/" + SilverBc.MainBusinessEntity.Configuration.Name);
			builder.CloseComponent();
			builder.CloseElement();
		}
	}
}
