/*
 * Renders one configured user action as a button with an optional icon, a label, a running
 * spinner, a cancel control and an edit link, plus confirmation and submit popups tied to the
 * action's ID. Visibility and enablement are evaluated asynchronously by the action service
 * against the edit state's entity data whenever the cascaded refresh ID changes. Nothing renders
 * while the button is hidden or while the edit state is in edit mode. Running status comes from
 * the action queue, filtered by logged-in user, action ID and the entity's key value. Only
 * non-Direct actions show a spinner.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Actions;
using Silver.Services;
using System;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons
{
	public class UserActionButton : SilverSolutionComponentBase, IAsyncDisposable
	{
		[CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
		[Parameter] public UserAction UserAction { get; set; }

		[Inject] private IActionQueueService actionQueueService { get; set; }
		[Inject] IUserService userService { get; set; }
		[Inject] NavigationManager navManager { get; set; }
		[Inject] IActionService actionService { get; set; }

		private bool SpinnerVisible { get; set; } = false;

		private bool isVisible = false;
		private bool enabled = false;

		/// <summary>
		/// Starts as a fresh GUID, so the first parameter pass differs from the cascaded refresh ID
		/// and triggers an evaluation. This holds even when none is cascaded and the refresh ID is
		/// Guid.Empty.
		/// </summary>
		private Guid RefreshedID = Guid.NewGuid();
		[CascadingParameter(Name = "RefreshID")] public Guid RefreshID { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			if (isVisible && !SbeEditState.EditMode)
			{
				builder.OpenElement(0, "div");
				builder.AddAttribute(1, "class", "action-button-wrapper ");
				builder.OpenElement(2, "button");
				builder.AddAttribute(3, "type", "button");
				// The button is disabled while the spinner shows, so a running action cannot be
				// clicked again until RunAction or the queue check clears the spinner.
				builder.AddAttribute(4, "disabled", !enabled || SpinnerVisible);
				builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RunAction));
				// An empty ButtonClass falls back to the secondary style.
				builder.AddAttribute(6, "class", "btn btn-sm " + (string.IsNullOrEmpty(UserAction.ButtonStyle.ButtonClass) ? "btn btn-secondary btn-sm" : UserAction.ButtonStyle.ButtonClass));
				builder.OpenElement(7, "div");
				builder.AddAttribute(8, "class", "d-flex");
				// IconFirst puts the icon before the label, otherwise it follows the label; an
				// empty Icon string omits the icon in both positions.
				if (UserAction.ButtonStyle.IconFirst && UserAction.ButtonStyle.Icon != "")
				{
					builder.OpenElement(9, "i");
					builder.AddAttribute(10, "class", UserAction.ButtonStyle.Icon);
					builder.CloseElement();
				}
				if (!UserAction.ButtonStyle.IconOnly)
				{
					builder.OpenElement(11, "span");
					if (string.IsNullOrEmpty(UserAction.ButtonStyle.ButtonText))
					{
						builder.AddContent(12, UserAction.Name);
					}
					else
					{
						builder.AddContent(13, UserAction.ButtonStyle.ButtonText);
					}
					builder.CloseElement();
				}
				if (!UserAction.ButtonStyle.IconFirst && UserAction.ButtonStyle.Icon != "")
				{
					builder.OpenElement(14, "i");
					builder.AddAttribute(15, "class", UserAction.ButtonStyle.Icon);
					builder.CloseElement();
				}
				if (SpinnerVisible)
				{
					builder.AddMarkupContent(16, "<div class=\"spinner-border spinner-border-sm\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
				}
				builder.CloseElement();
				builder.CloseElement();
				if (UserAction.AllowCancel && SpinnerVisible)
				{
					builder.OpenElement(17, "button");
					builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelAndRefresh));
					builder.AddAttribute(19, "class", "btn btn-sm");
					builder.AddMarkupContent(20, "<i class=\"fas fa-times text-danger\"></i>");
					builder.CloseElement();
				}
				builder.OpenComponent<EditButton>(21);
				builder.AddComponentParameter(22, "Link", GetUserActionEditLink());
				builder.CloseComponent();
				builder.CloseElement();
				builder.AddMarkupContent(23, "\n    ");
				builder.OpenComponent<InputActionConfirmForm>(24);
				builder.AddComponentParameter(25, "UserActionId", UserAction.ActionId);
				builder.CloseComponent();
				builder.OpenComponent<OnSbeFormSubmitPopup>(26);
				builder.AddComponentParameter(27, "UserActionId", UserAction.ActionId);
				builder.CloseComponent();
			}
		}

		/// <summary>
		/// Re-evaluation happens only when the cascaded RefreshID differs from the last one
		/// handled, so re-renders with the same ID skip the service calls.
		/// </summary>
		protected override void OnParametersSet()
		{
			if (RefreshedID != RefreshID)
			{
				Evaluate();
				RefreshedID = RefreshID;
			}
		}


		private async Task Evaluate()
		{
			isVisible = await actionService.EvaluateUserActionVisibility(SbeEditState.Solution, UserAction, SbeEditState.Sbe.Data);
			// Enablement is queried only for visible actions; a hidden button keeps its previous
			// enabled value, which is not rendered.
			if (isVisible)
			{	
				enabled = await actionService.EvaluateUserActionEnable(SbeEditState.Solution, UserAction, SbeEditState.Sbe.Data);
			}
			InvokeAsync(StateHasChanged);
			await CheckIfActionIsRunning();
		}

		private async Task CheckIfActionIsRunning()
		{
			var activeActions = await actionQueueService.GetUsersActiveActions(userService.GetLoggedInUser(), UserAction.ActionId, SbeEditState.Sbe.Data.KeyProperty.ValueToString);
			// Direct actions never show the spinner, even when queued entries exist.
			if(activeActions != null && activeActions.Count > 0 && UserAction.ActionRunType != ActionRunType.Direct)
			{
				SpinnerVisible = true;
				await InvokeAsync(StateHasChanged);
			}
			else
			{
				// The component re-renders only when the spinner actually turns off.
				if (SpinnerVisible)
				{
					SpinnerVisible = false;
					await InvokeAsync(StateHasChanged);
				}
			}
		}


		private async Task RunAction()
		{
			// For non-Direct actions the spinner covers the whole awaited click; Direct actions
			// run with no spinner.
			bool canRun = UserAction.ActionRunType != ActionRunType.Direct;
			if (canRun)
			{
				SpinnerVisible = true; 
				await InvokeAsync(StateHasChanged);
			}
			await SbeEditState.ClickUserActionButton(UserAction);
			if (canRun)
			{ 
				SpinnerVisible = false;
				await InvokeAsync(StateHasChanged);
			}
		}

		private string GetUserActionEditLink()
		{
			// The current page URI is passed, encoded, as returnurl so the graph editor can come back here.
			return $"/graphEditor/{SbeEditState.Solution.Configuration.ID}/{UserAction.ActionId}?returnurl={Uri.EscapeDataString(navManager.Uri)}";
		}

		private async Task Cancel()
		{
			var activeActions = await actionQueueService.GetUsersActiveActions(userService.GetLoggedInUser(), UserAction.ActionId, SbeEditState.Sbe.Data.KeyProperty.ValueToString);
			// A null result means there is nothing to cancel; otherwise each match is cancelled
			// before the queue drops completed tasks.
			if (activeActions != null)
			{
				foreach (var action in activeActions)
				{
					await action.CancelAsync();
				}
				await actionQueueService.CleanCompletedTasks();
			}
		}
		private async Task CancelAndRefresh()
		{
			await Cancel();
			// Waits half a second after cancelling before re-querying the queue, so the spinner
			// clears once no matching action remains active.
			await Task.Delay(500);
			await CheckIfActionIsRunning();
		}

		async ValueTask IAsyncDisposable.DisposeAsync()
		{
			// SingleUser actions are cancelled when the button goes away.
			if (UserAction.ActionRunType == ActionRunType.SingleUser) { await Cancel(); }
		}
	}
}
