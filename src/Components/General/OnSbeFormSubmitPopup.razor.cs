/*
 * Shows a modal edit form when the cascaded edit state raises a form-submit request for this
 * component's action id, then hands the user's outcome back to the requester. On initialization it
 * subscribes to OnSbeFormSubmit. The handler builds a separate edit state for the requested entity
 * and sets ShowDialog. It then re-renders, so BuildRenderTree emits an SfDialog that hosts a
 * BEView. Completing the view or closing the dialog sets the stored TaskCompletionSource to a
 * Success or Cancel result. Disposal removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessControllers;
using Silver.Models.Template;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Services;
using Syncfusion.Blazor.Popups;
using System.Threading;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.Blazor.ExtendedServices;
using Microsoft.AspNetCore.Components.Web;
using Silver.Models.ViewModels;

namespace Silver.Blazor.Components.General
{
    public class OnSbeFormSubmitPopup : SilverSolutionComponentBase, IDisposable
    {
        [Inject] IServiceProvider serviceProvider { get; set; }
        [Inject] ISolutionService solutionService { get; set; }
        /// <summary>
        /// Gates the whole render tree: while false, BuildRenderTree emits nothing.
        /// </summary>
        bool ShowDialog = false;
        public List<SilverComboBoxModel> ValidationMessages { get; set; } = new List<SilverComboBoxModel>();

        public UpdateEntityFormAction UpdateEntity { get; set; }
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
        /// <summary>
        /// Cascaded into the dialog in place of the outer SbeEditState, so the popup edits its own
        /// entity without altering the parent's state.
        /// </summary>
        public SbeEditState FormEditState { get; set; }
        [Parameter] public string UserActionId { get; set; }
        /// <summary>
        /// Holds the completion source of the latest matching request; a newer request overwrites
        /// it.
        /// </summary>
        private TaskCompletionSource<SilverActionResult> taskCompletion;
        private SilverActionResult SilverActionResult;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowDialog)
            {
                builder.OpenComponent<SfDialog>(0);
                builder.AddAttribute(1, "Width", "80%");
                builder.AddAttribute(2, "Visible", true);
                builder.AddAttribute(3, "IsModal", true);
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(dialogContent =>
                {
                    dialogContent.OpenComponent<DialogEvents>(5);
                    // Closing the dialog routes to Cancel, so the waiting requester still receives
                    // a result.
                    dialogContent.AddAttribute(6, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, Cancel));
                    dialogContent.CloseComponent();
                    // Re-cascades under the same name, so BEView binds to FormEditState, the
                    // nearest value with that name, rather than the outer state.
                    dialogContent.OpenComponent<CascadingValue<SbeEditState>>(7);
                    dialogContent.AddAttribute(8, "Value", FormEditState);
                    dialogContent.AddAttribute(9, "Name", "SbeEditState");
                    dialogContent.AddAttribute(10, "ChildContent", (RenderFragment)(viewContent =>
                    {
                        viewContent.OpenComponent<BEView>(11);
                        // BEView's callback passes a string; OnEditFinish treats null as cancel
                        // and any other value as success.
                        viewContent.AddAttribute(12, "OnCompelete", EventCallback.Factory.Create<string>(this, OnEditFinish));
                        viewContent.CloseComponent();
                    }));
                    dialogContent.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        protected override Task OnInitializedAsync()
        {
            // Without a cascaded outer state the component never subscribes and so never opens.
            if (SbeEditState != null)
                SbeEditState.OnSbeFormSubmit += OnUpdateFormRequest;

            return base.OnInitializedAsync();
        }
        private async void OnUpdateFormRequest(string userActionID, SilverActionRequest request, TaskCompletionSource<SilverActionResult> taskCompletionSource, CancellationTokenSource ct)
        {
            // Requests carrying another action id are ignored, so several popups can share one
            // edit state.
            if (userActionID != UserActionId) { return; }
            taskCompletion = taskCompletionSource;
            // Parameters are cast with "as", so a value of the wrong type becomes null here.
            var silverBc = request.Parameters["SilverBusinessController"] as SilverBusinessController;
            var sbe = request.Parameters["SilverBusinessEntity"] as SilverBusinessEntity;
            var applyEntity = request.Parameters["IEntityFormAction"] as IEntityFormAction;
            BeCard beCard = null;
            // A card is looked up only when a card template is configured, matching ControlId's
            // string form; no match leaves beCard null.
            if (silverBc.MainBusinessEntity.Data.Configuration.CardTemplate != null)
            {
                var config = solutionService.GetSolutionConfigurations(SbeEditState.Solution);
                beCard = config.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == silverBc.MainBusinessEntity.Data.Configuration.CardTemplate);
            }
            FormEditState = new SbeEditState(SbeEditState.Solution, silverBc, sbe, beCard, this.serviceProvider);
            FormEditState.ShowAsActionForm = true;
            FormEditState.UpdateOnConfirm = applyEntity.UpsertOnConfirm;
            // Suppression flags are copied only when the action also implements IEntityAction;
            // otherwise they keep their defaults.
            if (applyEntity is IEntityAction entityAction)
            {
                FormEditState.SuppressActionNotification = entityAction.SuppressNotification;
                FormEditState.SuppressActionError = entityAction.SuppressError;
            }
            FormEditState.EditMode = true;
            ShowDialog = true;
            // Marshals the re-render onto the component's dispatcher, because the event may fire
            // outside it.
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnEditFinish(string value)
        {
            this.SilverActionResult = new SilverActionResult();
            // A null value yields Cancel; any non-null value yields Success, with the edited
            // entity's data as the result object.
            if (value == null)
            {
                this.SilverActionResult.Result = SilverActionResult.SilverActionsResults.Cancel;
            }
            else
            {
                this.SilverActionResult.Result = SilverActionResult.SilverActionsResults.Success;
                this.SilverActionResult.ResultObject = FormEditState.Sbe.Data;
            }
            ShowDialog = false;
            // Hides the dialog and re-renders before completing the task, so the requester resumes
            // after the popup closes.
            await InvokeAsync(StateHasChanged);
            taskCompletion?.SetResult(SilverActionResult);
        }

        private async Task Cancel()
        {
            ShowDialog = false;
            SilverActionResult = new SilverActionResult();
            SilverActionResult.Result = SilverActionResult.SilverActionsResults.Cancel;
            taskCompletion.SetResult(SilverActionResult);
        }

        void IDisposable.Dispose()
        {
            // Matches the subscription in OnInitializedAsync, so the outer state stops calling
            // this component once it is disposed.
            if (SbeEditState != null)
                SbeEditState.OnSbeFormSubmit -= OnUpdateFormRequest;
        }
    }
}
