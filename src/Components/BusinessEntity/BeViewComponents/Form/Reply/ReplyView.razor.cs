/*
 * Shows the replies attached to the record in the cascaded SbeEditState and, in the top-level
 * view, keeps a blank reply draft ready. On parameter set it reads the reply configuration from
 * the main business entity, evaluates create permission for the top-level view only and prepares a
 * draft. After the first render, LoadReplies searches the reply controller with filters on the
 * record key and, in inline mode, on the parent reply. OnSave inserts the draft, appends it to the
 * shown list and prepares a fresh one. If the entity has no reply configuration, nothing is loaded
 * and isLoading stays true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Models.Template;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form.Reply
{
    public partial class ReplyView
    {
        [Inject]
        private IInteractiveAuthorizationOperations AuthorizationOperations { get; set; }
        [Inject]
        private ISolutionService solutionService { get; set; }
        [Inject]
        private IMethodEvaluator methodEval { get; set; }
        [Inject]
        private IServiceProvider serviceProvider { get; set; }

        [Inject]
        private IControllerService controllerService { get; set; }

        /// <summary>
        /// Draft reply bound to the form; it is null until InitiateReplySbe builds one.
        /// </summary>
        private SbeEditState replyEditState;
        /// <summary>
        /// Computed only for the top-level view; nested views leave it false.
        /// </summary>
        private bool allowReply;
        private bool isLoading = true;
        private ReplyModeConfiguration? replyConfiguration;
        /// <summary>
        /// Null until LoadReplies assigns it; each load replaces the whole list.
        /// </summary>
        private List<SbeEditState> RepliesSbeEditStates { get; set; } = null!;

        [CascadingParameter(Name = "Card")]
        public BeCard Card { get; set; }

        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }

        [CascadingParameter(Name = "SubSbeEditState")]
        public SbeEditState SubSbeEditState { get; set; }

        async Task OnSave()
        {
            await controllerService.InsertSbeAsync(replyEditState.Sbe.Data);
            replyEditState.EditMode = false;
            // The form's state was built before the replies' card was looked up; listed, it shows
            // as the other replies do.
            replyEditState.Card = Card;
            // Appended locally rather than searched again, so the list grows without another
            // query.
            RepliesSbeEditStates.Add(replyEditState);
            replyEditState = null;
            // A new blank draft replaces the saved one so the form is ready for the next reply.
            await InitiateReplySbe();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // With no reply configuration there is nothing to search, and isLoading stays
                // true.
                if (replyConfiguration == null)
                {
                    return;
                }
                // LoadReplies triggers its own re-render once the replies arrive.
                await LoadReplies();
            }
        }
        protected override async Task OnParametersSetAsync()
        {
            // Read once and cached; later parameter updates reuse it.
            if(replyConfiguration == null)
            {
                replyConfiguration = SbeEditState.SilverBc.MainBusinessEntity.Configuration.Base.ReplyModeConfiguration;
                await InvokeAsync(StateHasChanged);
            }
            if (replyConfiguration != null)
            {
                // Nested views skip the create check, so allowReply stays false for them.
                if (SubSbeEditState == null)
                {
                    allowReply = await methodEval.EvaluateCreate(SbeEditState.SilverBc, SbeEditState.Sbe.Data);
                }
                // A reply being written is kept when the view is drawn again.
                if (replyEditState == null)
                {
                    await InitiateReplySbe();
                }
            }
        }

        /// <summary>
        /// The top-level view loads the record's replies, a nested view the replies to its own reply.
        /// </summary>
        public async Task LoadReplies()
        {
            if (SbeEditState != null)
            {
                // When retrieval is refused or SbeEditState is null, the list is left as it was
                // but loading still ends below.
                var canRetrieve = await methodEval.EvaluateRetrieve(SbeEditState.SilverBc, SbeEditState.Sbe.Data);
                if (canRetrieve)
                {

                    // Every reply must match the record key, e.g. MainKeyProperty EQ the record's
                    // key value.
                    var searchFields = new List<SearchFieldModel>();
                    searchFields.Add(new()
                    {
                        PropertyName = replyConfiguration.MainKeyProperty,
                        Operator = "EQ",
                        Value = SbeEditState.Sbe.Data.KeyProperty.Value
                    });
                    // Inline mode splits replies by level: a nested view matches its parent
                    // reply's key, while the top-level view takes only replies whose parent field
                    // is null.
                    if (replyConfiguration.EnableInline)
                    {
                        if (SubSbeEditState != null)
                        {
                            searchFields.Add(new()
                            {
                                PropertyName = replyConfiguration.InlineParentId,
                                Operator = "EQ",
                                Value = SubSbeEditState.Sbe.Data.KeyProperty.Value
                            });
                        }
                        else
                        {
                            searchFields.Add(new()
                            {
                                PropertyName = replyConfiguration.InlineParentId,
                                Operator = "ISNull",
                                Value = null
                            });
                        }
                    }
                    var sbc = controllerService.GetController(replyConfiguration.ControllerName);

                    // A failed search shows an empty list instead of an error.
                    var sbel = await AuthorizationOperations.RunAsync(async () => await controllerService.GetSbelAsync(sbc, searchFields));
                    if (!sbel.Succeeded)
                    {
                        RepliesSbeEditStates = new();
                        isLoading = false;
                        return;
                    }
                    var stateList = sbel.Value;
                    RepliesSbeEditStates = new();
                    // The card is looked up once by matching a control id to the reply entity's
                    // card template, then reused; it stays null if nothing matches.
                    if (Card == null)
                    {
                        var config = solutionService.GetSolutionConfigurations(Solution);
                        Card = config.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == sbc.MainBusinessEntity.Data.Configuration.CardTemplate);
                    }
                    foreach (var state in stateList)
                    {
                        RepliesSbeEditStates.Add(new SbeEditState(Solution, sbc, state, Card, serviceProvider));
                    }

                }
            }
            isLoading = false;
            // InvokeAsync runs the re-render on the renderer's context, since loading may be
            // called from outside it.
            await InvokeAsync(StateHasChanged);
            return;
        }

        async Task InitiateReplySbe()
        {
            // Only the top-level view builds a draft; nested views have none.
            if (isMainSbe())
            {
                var sbc = controllerService.GetController(replyConfiguration.ControllerName);
                var newReply = await AuthorizationOperations.RunAsync(async () => await controllerService.GetNewSbe(sbc));
                if (!newReply.Succeeded)
                {
                    return;
                }
                var replySbe = newReply.Value;
                // Same link as in ReplyItem: the draft carries the record's key under the
                // configured property.
                replySbe.Data.Property(replyConfiguration.MainKeyProperty).Value = SbeEditState.Sbe.Data.KeyProperty.Value;
                if (replyConfiguration.EnableInline && string.IsNullOrEmpty(replyConfiguration.InlineParentId) && SubSbeEditState != null)
                {
                    replySbe.Data.Property(replyConfiguration.InlineParentId).Value = SubSbeEditState.Sbe.Data.KeyProperty.Value;
                }
                replyEditState = new(Solution, sbc, replySbe, Card, serviceProvider){EditMode = true};
                await InvokeAsync(StateHasChanged);
            }
        }

        bool isMainSbe()
        {
            // True for the top-level view: a record is cascaded and no sub record is.
            if (SbeEditState != null && SubSbeEditState == null)
            {
                return true;
            }
            return false;
        }
    }
}
