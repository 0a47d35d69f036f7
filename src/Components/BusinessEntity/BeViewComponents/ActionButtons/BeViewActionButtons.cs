/*
 * Renders a record's button bar from the cascading SbeEditState. Edit buttons are chosen by edit
 * mode and by rights from IMethodEvaluator; user action, copy action and extended method buttons
 * follow, each group switched by its own Show parameter. OnParametersSetAsync attaches to the edit
 * state's events and re-attaches when a different state cascades in. A mode change re-evaluates
 * rights and redraws. A record change renews a cascading id so user action buttons recheck their
 * conditions. Dispose detaches the handlers so the state stops calling a discarded component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Models.Dashboard.Grid;
using Silver.Models.Template;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons
{
    /// <summary>
    /// The record's buttons: edit buttons by mode and rights, user actions, copy actions and
    /// extended methods, each group on request. It redraws when the edit mode changes.
    /// </summary>
    public class BeViewActionButtons : SilverSolutionComponentBase, IDisposable
    {
        /// <summary>
        /// Assumed present: the members below dereference it without a null check.
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }
        [Inject] private IMethodEvaluator methodEvaluator { get; set; }

        [Parameter] public bool ShowEditButtons { get; set; }
        [Parameter] public bool ShowUserActionButtons { get; set; }
        [Parameter] public bool ShowActionButtons { get; set; }
        [Parameter] public bool ShowMethodButtons { get; set; }
        [Parameter] public GridManageButtonsItem GridManageButtons { get; set; }
        /// <summary>
        /// Null or empty shows every user action; otherwise only actions whose ActionId is listed.
        /// </summary>
        [Parameter] public List<string> SelectedUserActions { get; set; }
        [Parameter] public Orientation Orientation { get; set; } = Orientation.Row;

        /// <summary>
        /// Filled by EvaluateRights; they stay false while ShowEditButtons is off, when no edit
        /// buttons are drawn anyway.
        /// </summary>
        private bool allowCreate;
        private bool allowUpdate;
        private bool allowDelete;
        /// <summary>
        /// Remembers which state the handlers are attached to, so a newly cascaded state can be
        /// detected and the old handlers removed first.
        /// </summary>
        private SbeEditState subscribedEditState;
        /// <summary>Renewed when the record changes, so the user action buttons check their conditions again.</summary>
        private Guid refreshId = Guid.NewGuid();

        protected override async Task OnParametersSetAsync()
        {
            // Reference comparison: the same state object arriving again does not attach the
            // handlers twice.
            if (subscribedEditState != SbeEditState)
            {
                Unsubscribe();
                subscribedEditState = SbeEditState;
                SbeEditState.OnEditModeChange += OnEditModeChange;
                SbeEditState.OnSbeChange += OnSbeChange;
            }
            // Runs on every parameter update, so the rights follow the current controller and
            // record.
            await EvaluateRights();
        }

        private async Task EvaluateRights()
        {
            if (!ShowEditButtons) return;
            var data = SbeEditState.Sbe.Data;
            allowCreate = await methodEvaluator.EvaluateCreate(SbeEditState.SilverBc, data);
            allowUpdate = await methodEvaluator.EvaluateUpdate(SbeEditState.SilverBc, data);
            allowDelete = await methodEvaluator.EvaluateDelete(SbeEditState.SilverBc, data);
        }

        /// <summary>
        /// The event may be raised outside the renderer's context, so the work is marshalled with
        /// InvokeAsync before StateHasChanged.
        /// </summary>
        private void OnEditModeChange() => InvokeAsync(async () =>
        {
            await EvaluateRights();
            StateHasChanged();
        });

        /// <summary>
        /// The flag is not looked at; any record change renews the id.
        /// </summary>
        private void OnSbeChange(bool changed) => InvokeAsync(() =>
        {
            refreshId = Guid.NewGuid();
            StateHasChanged();
        });

        /// <summary>
        /// Any mode other than AddNew counts as a saved record, which governs Edit, Delete and Save
        /// and copy.
        /// </summary>
        private bool IsStored => SbeEditState.Sbe.Data.EditMode != EditModes.AddNew;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The grid's button settings override the Orientation parameter when given.
            var orientation = GridManageButtons?.Orientation ?? Orientation;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "beview-action-buttons d-flex flex-wrap gap-1 " + (orientation == Orientation.Column ? "flex-column" : "flex-row"));

            if (ShowEditButtons)
            {
                BuildEditButtons(builder);
            }

            if (ShowUserActionButtons && SbeEditState.UserActions != null)
            {
                var actions = SelectedUserActions == null || SelectedUserActions.Count == 0
                    ? SbeEditState.UserActions
                    : SbeEditState.UserActions.Where(x => SelectedUserActions.Contains(x.ActionId));
                // Sequence numbers are fixed per source position, which the renderer's diffing
                // needs.
                builder.OpenComponent<CascadingValue<Guid>>(190);
                builder.AddComponentParameter(191, "Name", "RefreshID");
                builder.AddComponentParameter(192, "Value", refreshId);
                builder.AddComponentParameter(193, "ChildContent", (RenderFragment)(buttons =>
                {
                    foreach (var userAction in actions)
                    {
                        buttons.OpenComponent<UserActionButton>(200);
                        // Keyed by the action object so each button keeps its own component state
                        // when the list changes.
                        buttons.SetKey(userAction);
                        buttons.AddComponentParameter(210, "UserAction", userAction);
                        buttons.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            // Copy actions are offered only outside edit mode.
            if (ShowActionButtons && !SbeEditState.EditMode)
            {
                foreach (var copyAction in SbeEditState.SilverBc.Configuration.CopyActions)
                {
                    builder.OpenElement(300, "button");
                    builder.AddAttribute(310, "type", "button");
                    builder.AddAttribute(320, "class", "btn btn-secondary btn-sm copy-action");
                    builder.AddAttribute(330, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SbeEditState.ClickSilverCopyAction(copyAction)));
                    builder.AddContent(340, string.IsNullOrEmpty(copyAction.UiName) ? copyAction.Name : copyAction.UiName);
                    builder.CloseElement();
                }
            }

            if (ShowMethodButtons)
            {
                builder.OpenComponent<CascadingValue<SilverBusinessEntity>>(400);
                builder.AddComponentParameter(410, "Name", "MainSbe");
                builder.AddComponentParameter(420, "Value", SbeEditState.Sbe);
                builder.AddComponentParameter(430, "ChildContent", (RenderFragment)(methodsBuilder =>
                {
                    foreach (var method in SbeEditState.SilverBc.Configuration.ExtendedMethods)
                    {
                        // The child fragment has its own builder, so sequence numbers restart at 0
                        // without clashing with the outer ones.
                        methodsBuilder.OpenComponent<BeViewMethodButton>(0);
                        methodsBuilder.SetKey(method);
                        methodsBuilder.AddComponentParameter(1, "ExtendedMethod", method);
                        methodsBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        private void BuildEditButtons(RenderTreeBuilder builder)
        {
            foreach (var (text, icon, css, onClick) in EditButtons())
            {
                builder.OpenElement(100, "button");
                builder.AddAttribute(101, "type", "button");
                builder.AddAttribute(102, "class", "btn btn-sm " + css);
                builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                builder.AddMarkupContent(104, $"<i class=\"{icon}\"></i> {text}");
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Outside edit mode: Edit when a saved record may be updated or a new one created, Delete
        /// for a saved record with the delete right. In edit mode Save and Cancel always appear;
        /// Save and new needs the create right, and Save and copy also needs a saved record.
        /// </summary>
        private IEnumerable<(string Text, string Icon, string Css, Func<Task> OnClick)> EditButtons()
        {
            if (!SbeEditState.EditMode)
            {
                if (IsStored ? allowUpdate : allowCreate)
                    yield return ("Edit", "fas fa-edit", "btn-primary", Run(() => SbeEditState.NotifyActionButtonClick(new CardButton { Text = "Edit", Mode = "Edit" })));
                if (IsStored && allowDelete)
                    yield return ("Delete", "fas fa-trash", "btn-danger", Run(SbeEditState.NotifyOnDelete));
                yield break;
            }
            yield return ("Save", "fas fa-save", "btn-primary", SbeEditState.NotifyOnSave);
            yield return ("Cancel", "fas fa-times", "btn-secondary", Run(SbeEditState.ClickCancel));
            if (allowCreate)
            {
                yield return ("Save and new", "fas fa-plus", "btn-secondary", SbeEditState.NotifyOnSaveAndNew);
                if (IsStored)
                    yield return ("Save and copy", "fas fa-copy", "btn-secondary", SbeEditState.NotifyOnSaveAndCopy);
            }
        }

        /// <summary>
        /// Adapts a synchronous handler to the Func&lt;Task&gt; shape that EventCallback.Factory
        /// takes here.
        /// </summary>
        private static Func<Task> Run(Action action) => () =>
        {
            action();
            return Task.CompletedTask;
        };

        /// <summary>
        /// Clearing the field makes a second call, such as Dispose after a resubscribe, do nothing.
        /// </summary>
        private void Unsubscribe()
        {
            if (subscribedEditState != null)
            {
                subscribedEditState.OnEditModeChange -= OnEditModeChange;
                subscribedEditState.OnSbeChange -= OnSbeChange;
                subscribedEditState = null;
            }
        }

        public void Dispose() => Unsubscribe();
    }
}
