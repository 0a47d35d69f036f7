/*
 * Lets one listed reply open, save or drop a reply of its own. OnReplyClick checks create
 * permission against the outer record, builds a new record through the configured reply controller
 * and links it to the outer record's key and, in inline mode, to the record cascaded as
 * SubSbeEditState. The resulting replyEditState marks a reply as in progress. OnReplySaveClick
 * inserts it, clears that state and asks the referenced ReplyView to reload its list.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Models.Template;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply
{
    public partial class ReplyItem
    {
        [Inject]
        private IInteractiveAuthorizationOperations AuthorizationOperations { get; set; }
        [Inject]
        private IServiceProvider serviceProvider { get; set; }
        [Inject]
        private IControllerService controllerService { get; set; }
        [Inject]
        private IMethodEvaluator methodEval { get; set; }
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }
        [CascadingParameter(Name = "SubSbeEditState")]
        public SbeEditState SubSbeEditState { get; set; }
        [CascadingParameter(Name = "ReplyConfiguration")]
        public ReplyModeConfiguration ReplyConfiguration { get; set; }
        [CascadingParameter(Name = "Card")]
        public BeCard Card { get; set; }
        [Parameter] public EventCallback<string> OnDelete { get; set; }
        /// <summary>
        /// Reply list reloaded after a save, so it has to be bound before OnReplySaveClick runs.
        /// </summary>
        private ReplyView replyView;
        private bool isHover = false;

        /// <summary>
        /// Non-null only while a reply is being written; OnReplyClick sets it, and save and cancel
        /// clear it.
        /// </summary>
        private SbeEditState replyEditState;
        async Task OnReplyClick()
        {
            // Permission is checked on the outer record; a refusal returns before any edit state
            // exists, so no form opens.
            if (!await methodEval.EvaluateCreate(SbeEditState.SilverBc, SbeEditState.Sbe.Data))
            {
                return;
            }
            var sbc = controllerService.GetController(ReplyConfiguration.ControllerName);
            // A failed call through the authorization wrapper returns early and leaves
            // replyEditState unchanged.
            var newReply = await AuthorizationOperations.RunAsync(async () => await controllerService.GetNewSbe(sbc));
            if (!newReply.Succeeded)
            {
                return;
            }
            var replySbe = newReply.Value;
            // The new reply stores the outer record's key under the configured property, tying it
            // to that record.
            replySbe.Data.Property(ReplyConfiguration.MainKeyProperty).Value = SbeEditState.Sbe.Data.KeyProperty.Value;
            // All three conditions must hold for the reply to be tied to the sub record as well;
            // otherwise only the outer key is set.
            if (ReplyConfiguration.EnableInline && !string.IsNullOrEmpty(ReplyConfiguration.InlineParentId) && SubSbeEditState != null)
            {
                replySbe.Data.Property(ReplyConfiguration.InlineParentId).Value = SubSbeEditState.Sbe.Data.KeyProperty.Value;
            }

            replyEditState = new(Solution, sbc, replySbe, Card, serviceProvider) { EditMode = true };
        }

        async Task OnReplySaveClick()
        {
            // Checked again at save time; a refusal leaves the draft open and unsaved.
            if (!await methodEval.EvaluateCreate(SbeEditState.SilverBc, SbeEditState.Sbe.Data))
            {
                return;
            }
            await controllerService.InsertSbeAsync(replyEditState.Sbe.Data);
            replyEditState.EditMode = false;
            // Clearing the state closes the form before the list reload.
            replyEditState = null;
            await replyView.LoadReplies();
        }

        async Task OnReplyCancelClick()
        {
            replyEditState = null;
        }

        bool CanReply()
        {
            // Replying from an item depends only on the inline setting.
            if (ReplyConfiguration.EnableInline)
            {
                return true;
            }
            return false;
        }
    }
}
