/*
 * Renders only a fixed heading. During initialization, when no edit state was cascaded but both
 * controller and entity parameters are set, it builds its own SbeEditState from the cascaded
 * solution, those two parameters, a null argument and the injected service provider.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Application;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using System;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons
{
	public class UserActionsContainer : SilverSolutionComponentBase
	{
		[CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
		[CascadingParameter(Name = "Solution")] public SilverSolution Solution { get; set; }

		[Parameter] public SilverBusinessController SBC { get; set; }
		[Parameter] public SilverBusinessEntity SBE { get; set; }
		[Inject] IServiceProvider serviceProvider { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.AddMarkupContent(0, "<h3>UserActionCustomContainer</h3>");
		}

		protected override void OnInitialized()
		{
			// OnInitialized runs once per component instance, so later parameter changes do not
			// rebuild this state.
			if (SbeEditState == null && SBC != null && SBE != null)
			{
				SbeEditState = new SbeEditState(Solution, SBC, SBE,null, serviceProvider);
			}
		}
	}
}
