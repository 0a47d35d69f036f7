/*
 * Shows a business entity in reply mode: a BeViewForm, then a row of buttons, then any errors from
 * the last save. Permissions for delete, edit and inline reply are evaluated whenever parameters
 * are set, and outside edit mode they decide which buttons appear. In edit mode, Save and Cancel
 * replace those buttons. Edit, Save and Cancel change SbeEditState and then call Reload on the
 * captured form so it re-renders, while delete and reply are reported to the parent through
 * OnDelete and OnReplyClick.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Services;
using System;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply
{
    public class ReplyForm : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "ReplyConfiguration")]
        public ReplyModeConfiguration ReplyConfiguration { get; set; }

        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        [Parameter]
        public EventCallback OnDelete { get; set; }

        [Parameter]
        public EventCallback OnReplyClick { get; set; }

        [Inject]
        IInteractiveAuthorizationOperations AuthorizationOperations { get; set; }

        [Inject]
        IMethodEvaluator methodEvaluator { get; set; }

        [Inject]
        IControllerService controllerService { get; set; }

        /// <summary>
        /// Set by the reference capture when the form renders. The click handlers that use it can
        /// only run once their buttons have rendered in the same pass.
        /// </summary>
        BeViewForm form;

        bool allowDelete = false;
        bool allowEdit = false;
        bool allowReply = false;
        /// <summary>
        /// Holds only the errors of the most recent save. It is null until the first save, and each
        /// later save replaces it rather than appending to it.
        /// </summary>
        Errors errors;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BeViewForm>(0);
            builder.AddComponentReferenceCapture(1, (component) =>
            {
                form = (BeViewForm)component;
            });
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\n");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "upsert-buttons");
            // Edit mode shows only Save and Cancel; outside it, each button appears only if its
            // permission flag was granted.
            if (SbeEditState.EditMode)
            {
                builder.OpenElement(5, "button");
                builder.AddAttribute(6, "class", "btn btn-primary");
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSave));
                builder.AddContent(8, "Save");
                builder.CloseElement();
                builder.AddMarkupContent(9, "\n        ");
                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "class", "btn btn-primary");
                builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
                builder.AddContent(13, "Cancel");
                builder.CloseElement();
            }
            else
            {
                if (allowEdit)
                {
                    builder.OpenElement(14, "button");
                    builder.AddAttribute(15, "class", "btn btn-sm");
                    builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEditClick));
                    builder.AddContent(17, "Edit");
                    builder.CloseElement();
                }
                if (allowDelete)
                {
                    builder.OpenElement(18, "button");
                    builder.AddAttribute(19, "class", "btn btn-sm");
                    builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteClick));
                    builder.AddContent(21, "Delete");
                    builder.CloseElement();
                }
                if (allowReply)
                {
                    builder.OpenElement(22, "button");
                    builder.AddAttribute(23, "class", "btn btn-sm");
                    // Reply does no work here; it only raises OnReplyClick for the parent.
                    builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnReplyClick.InvokeAsync()));
                    builder.AddContent(25, "Reply");
                    builder.CloseElement();
                }
            }
            // Action buttons render in both modes, inside the same button row.
            builder.OpenComponent<BeViewActionButtons>(26);
            builder.AddComponentParameter(27, "ShowUserActionButtons", true);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenComponent<ErrorsComponent>(28);
            builder.AddComponentParameter(29, "Errors", errors);
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            // The evaluations are awaited one after another against the current entity data, so
            // each flag reflects the entity as it was when parameters were set.
            allowDelete = await methodEvaluator.EvaluateDelete(SbeEditState.SilverBc, SbeEditState.Sbe.Data);
            allowEdit = await methodEvaluator.EvaluateUpdate(SbeEditState.SilverBc, SbeEditState.Sbe.Data);
            // allowReply is evaluated only when inline replies are enabled. Otherwise it keeps its
            // current value, which is false until an evaluation grants it.
            if(ReplyConfiguration.EnableInline)
            {
                allowReply = await methodEvaluator.EvaluateCreate(SbeEditState.SilverBc, SbeEditState.Sbe.Data);
            }
        }

        private async Task OnCancel()
        {
            // Cancel reloads the entity from the controller by its key value instead of undoing
            // edits locally, running the call through AuthorizationOperations.RunAsync.
            var entity = await AuthorizationOperations.RunAsync(
                () => controllerService.GetSbeAsync(SbeEditState.SilverBc, SbeEditState.Sbe.Data.KeyProperty.ValueToString));

            // If the reload does not succeed, the form stays in edit mode with the edited values
            // untouched.
            if (!entity.Succeeded)
            {
                return;
            }

            SbeEditState.EditMode = false;
            // Replacing Sbe discards the edited copy, so after Reload the form shows the stored
            // values.
            SbeEditState.Sbe = entity.Value;

            await form.Reload();
        }

        /// <summary>
        /// A refused update stays in edit mode and shows its errors.
        /// </summary>
        private async Task OnSave()
        {
            var res = await controllerService.UpdateSbeAsync(SbeEditState.Sbe.Data);
            // Errors are collected before the result check, so any messages reported alongside a
            // successful save are shown too. Creating a new collection clears the errors of the
            // previous save.
            errors = new Errors();
            errors.AddRange(controllerService.Errors);
            if (res.Result != SilverActionResult.SilverActionsResults.Success)
            {
                return;
            }

            // Only a successful save leaves edit mode, and Sbe is kept as it is rather than
            // reloaded.
            SbeEditState.EditMode = false;

            await form.Reload();
        }

        async Task OnDeleteClick()
        {
            var res = await controllerService.DeleteSbeAsync(SbeEditState.Sbe.Data);
            // Only a successful delete is passed to the parent through OnDelete; any other result
            // changes nothing shown here.
            if(res.Result == Silver.Core.SilverActionResult.SilverActionsResults.Success)
            {
                await OnDelete.InvokeAsync();
            }
        }

        async Task OnEditClick()
        {
            // Turning on edit mode also makes BeViewForm show its inputs even where a card or grid
            // template would otherwise be shown.
            SbeEditState.EditMode = true;
            await form.Reload();
        }
    }
}
