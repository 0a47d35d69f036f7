/*
 * Shows the action handlers queued in the action queue service as one table per queue key,
 * filtered by AccessType against the SbeEditState cascade and the ControllerName parameter. Each
 * render rebuilds the rows from the service. Handlers attached in OnInitialized re-render the
 * table when a handler starts or completes or when the scope registry changes, and Dispose
 * detaches them. Cancel buttons ask for confirmation in a dialog before calling CancelAction on
 * the service and re-rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.Configuration;
using Silver.Services;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.User;

/// <summary>
/// IDisposable lets Dispose detach the three event handlers; without it the service and registry
/// would keep calling into a component that has left the page.
/// </summary>
public class UserActionQueueTable : SilverSolutionComponentBase, IDisposable
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Groups whose handlers are all filtered out are already dropped, so an empty list renders
        // nothing at all, not even the heading or the Cancel all button.
        List<KeyValuePair<string, List<ActionHandler>>> queueUsers = GetDisplayedQueueUsers();

        if (queueUsers.Count > 0)
        {
            builder.AddMarkupContent(0, "<div style=\"font-size:x-large;font-weight:600\">\n        In queue actions :\n    </div>\n    ");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "d-flex justify-content-end mb-2");
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "class", "btn btn-sm btn-danger");
            // Cancel all acts only on the handlers this table shows under the current AccessType,
            // not on the whole queue.
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create(this, CancelAllActionHandlers));
            builder.AddContent(6, "Cancel all");
            builder.CloseElement();
            builder.CloseElement();

            // Sequence numbers repeat on every pass of the loop, as the render tree diff expects;
            // with no key set, groups and rows are matched by position between renders.
            foreach (KeyValuePair<string, List<ActionHandler>> queueUser in queueUsers)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "mt-3");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "mb-2");
                builder.OpenElement(11, "strong");
                // The heading is the queue key from InQueueActions, not a name looked up from it.
                builder.AddContent(12, queueUser.Key);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(13, "\n            ");
                builder.OpenElement(14, "table");
                builder.AddAttribute(15, "class", "table table-hover table-striped");
                builder.AddMarkupContent(16, "<thead><tr><th style=\" width:15%;\">Action Name</th>\n                    <th style=\" width:15%;\">User</th>\n                    <th style=\" width:20%;\">Starting Time</th>\n                    <th style=\" width:15%;\">BusinessEntity</th>\n                    <th style=\" width:30%;\">Display Label</th>\n                    <th style=\"text-align:center ; width:5%;\"></th></tr></thead>\n            ");

                builder.OpenElement(17, "tbody");
                foreach (var queueTask in queueUser.Value)
                {
                    builder.OpenElement(18, "tr");
                    builder.OpenElement(19, "td");
                    builder.AddAttribute(20, "style", " width:15%;");
                    builder.AddContent(21, queueTask.UserAction.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(22, "\n\n                        ");
                    builder.OpenElement(23, "td");
                    builder.AddAttribute(24, "style", " width:15%;");
                    builder.AddContent(25, queueTask.User.CurrentUserName);
                    builder.CloseElement();
                    builder.AddMarkupContent(26, "\n                        ");
                    builder.OpenElement(27, "td");
                    builder.AddAttribute(28, "style", " width:20%;");
                    builder.AddContent(29, queueTask.StartedAt);
                    builder.CloseElement();
                    builder.AddMarkupContent(30, "\n                        ");
                    builder.OpenElement(31, "td");
                    builder.AddAttribute(32, "style", "width:15%;");
                    // The column headed BusinessEntity shows the action's TargetController.
                    builder.AddContent(33, queueTask.UserAction.TargetController);
                    builder.CloseElement();
                    builder.AddMarkupContent(34, "\n                        ");
                    builder.OpenElement(35, "td");
                    builder.AddAttribute(36, "style", " width:30%;");
                    // The cell is still emitted when there is no label, so the columns stay
                    // aligned.
                    if (queueTask.DisplayLabel != null)
                    {
                        builder.OpenElement(37, "div");
                        builder.AddContent(38, queueTask.DisplayLabel);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(39, "\n                        ");
                    builder.OpenElement(40, "td");
                    builder.AddAttribute(41, "style", "text-align:center ; width:5%;");
                    // Actions that disallow cancelling get an empty cell and no button.
                    if (queueTask.UserAction.AllowCancel)
                    {
                        builder.OpenElement(42, "button");
                        builder.AddAttribute(43, "class", "btn btn-sm");
                        builder.AddAttribute(44, "style", "cursor:pointer");
                        // Each pass of the foreach has its own queueTask variable, so each
                        // button's lambda cancels its own row.
                        builder.AddAttribute(45, "onclick", EventCallback.Factory.Create(this, () => CancelActionHandler(queueTask)));
                        builder.AddMarkupContent(46, "<i class=\"fas fa-times text-danger\"></i>");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }

    [Parameter]
    public UserActionQueueList.ActionHandlerAccessLevel AccessType { get; set; }

    [Parameter]
    public string ControllerName { get; set; }

    [CascadingParameter(Name = "SbeEditState")] 
    public SbeEditState SbeEditState { get; set; }

    /// <summary>
    /// These subscriptions are paired one-for-one with the removals in Dispose, and any new
    /// subscription needs a matching removal there.
    /// </summary>
    protected override void OnInitialized()
    {
        actionQueueService.OnActionHandlerStarted += OnActionHandlerStarted;
        actionQueueService.OnActionHandlerCompleted += OnActionHandlerCompleted;
        ActionHandlerScopeRegistry.OnScopeChanged += OnScopeChanged;
    }

    /// <summary>
    /// The events may be raised off the renderer's context, so InvokeAsync marshals StateHasChanged
    /// onto it. The method is async void to fit the event signature, and an exception escaping it
    /// could not be caught by the raiser, so errors go to ManageError instead.
    /// </summary>
    private async void OnActionHandlerStarted(ActionHandler actionHandler)
    {
        try
        {
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception e)
        {
            ManageError(e);
        }
    }
    
    /// <summary>
    /// The handler argument is ignored, and the render recomputes the whole table from the service.
    /// </summary>
    private async void OnActionHandlerCompleted(ActionHandler actionHandler)
    {
        try
        {
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception e)
        {
            ManageError(e);
        }
    }

    /// <summary>
    /// A scope change can alter which handlers IsInScope accepts in the BusinessEntityList mode, so
    /// the table is redrawn.
    /// </summary>
    private async void OnScopeChanged(ActionHandler actionHandler)
    {
        try
        {
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception e)
        {
            ManageError(e);
        }
    }

    public void Dispose()
    {
        actionQueueService.OnActionHandlerStarted -= OnActionHandlerStarted;
        actionQueueService.OnActionHandlerCompleted -= OnActionHandlerCompleted;
        ActionHandlerScopeRegistry.OnScopeChanged -= OnScopeChanged;
    }

    /// <summary>
    /// ToList copies the group's list so that filtering never changes the list held by the service.
    /// All returns the copy as is.
    /// </summary>
    private List<ActionHandler> GetActionHandlers(KeyValuePair<string, List<ActionHandler>> queueUser)
    {
        var ahs = queueUser.Value.ToList();

        switch (AccessType)
        {
            case UserActionQueueList.ActionHandlerAccessLevel.All:
                break;
            case UserActionQueueList.ActionHandlerAccessLevel.BusinessEntity:
                // Handlers are matched to the open record by its entity and its key value as a string.
                // Handlers with no BusinessEntity are excluded. This path and the list path need
                // the SbeEditState cascade, or they throw.
                ahs = ahs.Where(q => q.BusinessEntity != null && q.BusinessEntity.KeyProperty.ValueToString == SbeEditState.Sbe.Data.KeyProperty.ValueToString
                    && q.BusinessEntity.Configuration.Name == SbeEditState.Sbe.Data.Configuration.Name).ToList();
                break;
            // With a controller name, the registry decides scope from the solution ID as a string,
            // the controller name and the entity configuration name. Without one, every handler on
            // any record of the same entity configuration is shown.
            case UserActionQueueList.ActionHandlerAccessLevel.BusinessEntityList:
                if (!string.IsNullOrWhiteSpace(ControllerName))
                {
                    ahs = ahs.Where(q => q.BusinessEntity != null &&
                                         ActionHandlerScopeRegistry.IsInScope(q, 
                                             SbeEditState.Solution.Configuration.ID.ToString(), 
                                             ControllerName,
                                             SbeEditState.Sbe.Configuration.Name)).ToList();
                }
                else
                {
                    ahs = ahs.Where(q => q.BusinessEntity != null && 
                                         q.BusinessEntity.Configuration.Name == SbeEditState.Sbe.Configuration.Name).ToList();
                }

                break;
        }

        return ahs;
    }

    private List<KeyValuePair<string, List<ActionHandler>>> GetQueueUsers()
    {
        // Each render and each cancel works on its own copied list of key and handler-list pairs.
        return actionQueueService.InQueueActions.ToList();
    }

    private List<ActionHandler> GetDisplayedActionHandlers()
    {
        // Distinct drops a handler listed under more than one key, using the handler's own
        // equality. This way Cancel all counts and cancels it once.
        return GetQueueUsers().SelectMany(GetActionHandlers).Distinct().ToList();
    }
    
    private List<KeyValuePair<string, List<ActionHandler>>> GetDisplayedQueueUsers()
    {
        // Each group keeps its key but gets the filtered handler list. Groups left empty are
        // removed so no empty table is drawn.
        return GetQueueUsers().Select(queueUser => new KeyValuePair<string, List<ActionHandler>>(queueUser.Key, GetActionHandlers(queueUser)))
            .Where(queueUser => queueUser.Value.Count > 0).ToList();
    }

    [Inject] private SfDialogService dialogService { get; set; }
    [Inject] private IActionQueueService actionQueueService { get; set; }

    /// <summary>
    /// Declining the dialog leaves the queue untouched. After a cancel the table is re-rendered
    /// here, even if the service also raises an event.
    /// </summary>
    private async Task CancelActionHandler(ActionHandler ah)
    {
        bool confirmationDlg = await dialogService.ConfirmAsync
        ("Do you want to cancel action ?", "Cancel Action Confirmation",
            new DialogOptions
            {
                PrimaryButtonOptions = new DialogButtonOptions { Content = "Accept" },
                CancelButtonOptions = new DialogButtonOptions { Content = "Decline" }
            }
        );

        if (confirmationDlg)
        {
            await actionQueueService.CancelAction(ah);
            await InvokeAsync(StateHasChanged);
        }
    }

    private async Task CancelAllActionHandlers()
    {
        // For example, three displayed handlers where one disallows cancelling give a count of 2
        // and the text "cancel 2 actions". One handler gives "cancel 1 action", and zero shows no
        // dialog at all.
        var actionHandlers = GetDisplayedActionHandlers().Where(q => q.UserAction.AllowCancel).ToList();

        if (actionHandlers.Count > 0)
        {
            bool confirmationDlg = await dialogService.ConfirmAsync
            ($"Do you want to cancel {actionHandlers.Count} action{(actionHandlers.Count > 1 ? "s" : "")} ?", "Cancel All Confirmation",
                new DialogOptions
                {
                    PrimaryButtonOptions = new DialogButtonOptions { Content = "Accept" },
                    CancelButtonOptions = new DialogButtonOptions { Content = "Decline" }
                }
            );

            if (confirmationDlg)
            {
                // The cancellations run concurrently and are awaited together. If any of them
                // fails, Task.WhenAll throws after all have finished, and the re-render below is
                // then skipped.
                List<Task> tasks = new List<Task>();
                foreach (var actionHandler in actionHandlers)
                {
                    tasks.Add(actionQueueService.CancelAction(actionHandler));
                }

                await Task.WhenAll(tasks);
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
