/*
 * Shows a button with a spinner while the action queue holds actions that match this component's
 * scope, and a modal dialog that lists the queue in UserActionQueueTable, passing on the same
 * AccessType and ControllerName. OnInitialized subscribes to three queue-service events and the
 * scope registry's change event. Every handler only requests a re-render, so CheckQueuedActions is
 * evaluated again against the current queue. Dispose removes the same four handlers. Whether the
 * dialog is open is kept in showPopup: the button sets it, and the dialog's close paths clear it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.ExtendedServices;
using Silver.Services;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.User;

public class UserActionQueueList : SilverSolutionComponentBase, IDisposable
{
    [CascadingParameter(Name ="SbeEditState")]
    public ExtendedServices.SbeEditState? SbeEditState { get; set; }

    
    [Parameter]
    public ActionHandlerAccessLevel AccessType { get; set; } = ActionHandlerAccessLevel.BusinessEntity;

    [Parameter]
    public string? ControllerName { get; set; }

    [Parameter]
    public EventCallback OnActionsCompleted { get; set; }

    [Inject] private IActionQueueService actionQueueService { get; set; }
    [Inject] IUserService userService { get; set; }
    /// <summary>
    /// Feeds the dialog's Visible parameter on every render, so each way of closing the dialog must
    /// reset it, or the next render would open the dialog again.
    /// </summary>
    private bool showPopup = false; // Ensure popup stays closed initially

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The button is emitted only while CheckQueuedActions is true, so it disappears once no
        // matching action is queued. The dialog below is built either way, so a popup that is
        // already open stays open while the queue drains.
        if (CheckQueuedActions())
        {
            // Sequence numbers are fixed constants so that Blazor's diff can match the dialog at 6
            // and later whether or not the button block (0 to 5) is present.
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "btn btn-sm btn-success d-flex");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showPopup = true));
            builder.AddAttribute(3, "title", "Action Queue");
            builder.AddMarkupContent(4, "<span class=\"ms-1 \"><i class=\"fas fa-tasks\"></i></span>\n        ");
            builder.AddMarkupContent(5, "<span class=\"ms-1 d-flex\"><div class=\"spinner-border spinner-border-sm\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></span>");
            builder.CloseElement();
        }

        builder.OpenComponent<SfDialog>(6);
        builder.AddComponentParameter(7, "CloseOnEscape", true);
        builder.AddComponentParameter(8, "MinHeight", "700px");
        builder.AddComponentParameter(9, "IsModal", true);
        builder.AddComponentParameter(10, "ShowCloseIcon", true);
        builder.AddComponentParameter(11, "Visible", showPopup);
        // Two-way binding: when the dialog hides itself through Escape or the close icon,
        // showPopup follows, so the next render does not pass Visible=true again.
        builder.AddComponentParameter(12, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => showPopup = value));
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenComponent<DialogTemplates>(14);
            dialogBuilder.AddAttribute(15, "Header", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.AddContent(16, "Action Queue");
            }));
            dialogBuilder.AddAttribute(17, "Content", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(18, "div");
                contentBuilder.AddAttribute(19, "class", "d-flex flex-column w-100 h-100");
                contentBuilder.OpenComponent<UserActionQueueTable>(20);
                contentBuilder.AddComponentParameter(21, "AccessType", AccessType);
                contentBuilder.AddComponentParameter(22, "ControllerName", ControllerName);
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
            }));
            dialogBuilder.CloseComponent();
            dialogBuilder.AddMarkupContent(23, "\n    ");
            dialogBuilder.OpenComponent<DialogEvents>(24);
            // A second close path that also clears showPopup before the dialog closes.
            dialogBuilder.AddComponentParameter(25, "OnClose", EventCallback.Factory.Create<BeforeCloseEventArgs>(this, () => showPopup = false));
            dialogBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each subscription here has a matching removal in Dispose. Without those removals the
    /// services would keep calling into a disposed component.
    /// </summary>
    protected override void OnInitialized()
    {       
        actionQueueService.OnUserDebounceCompletion += OnUserDebounceCompletion;
        actionQueueService.OnActionHandlerCompleted += OnActionHandlerCompleted;
        actionQueueService.OnActionHandlerStarted += OnActionHandlerStarted;
        ActionHandlerScopeRegistry.OnScopeChanged += OnScopeChanged;
    }

    /// <summary>
    /// Queue events may fire off the renderer's synchronization context, so StateHasChanged is
    /// marshalled through InvokeAsync. The argument is ignored because rendering recomputes the
    /// button state from the queue itself.
    /// </summary>
    private async void OnUserDebounceCompletion(string user)
    {      
        await InvokeAsync(StateHasChanged);
       
    }

    private async void OnActionHandlerCompleted(ActionHandler actionHandler)
    {       
        await InvokeAsync(StateHasChanged);
        
    }
    private async void OnActionHandlerStarted(ActionHandler actionHandler)
    {
        await InvokeAsync(StateHasChanged);
       
    }
    private async void OnScopeChanged(ActionHandler actionHandler)
    {
        await InvokeAsync(StateHasChanged);
       
    }
    private bool CheckQueuedActions()
    {
        // InQueueActions is keyed per user and each Value holds that user's actions. An empty
        // queue hides the button for every access level.
        if(actionQueueService.InQueueActions.Count == 0)
        {
            return false;
        }
        // For example, with AccessType BusinessEntityList, no ControllerName and one queued action
        // whose entity configuration name equals the current Sbe's, the else branch matches and
        // the method returns true.
        switch (AccessType)
        {
            case ActionHandlerAccessLevel.All:

                return true;
            // Dereferences SbeEditState.Sbe.Data without a null check, so BusinessEntity scope
            // needs the cascading SbeEditState and a loaded entity. Matches by the entity and the key
            // values as strings.
            case ActionHandlerAccessLevel.BusinessEntity:
                return actionQueueService.InQueueActions.SelectMany(queueUser => queueUser.Value)
                .Any(q => q.BusinessEntity != null && q.BusinessEntity.KeyProperty.ValueToString==SbeEditState.Sbe.Data.KeyProperty.ValueToString
                    && q.BusinessEntity.Configuration.Name == SbeEditState.Sbe.Data.Configuration.Name);


            case ActionHandlerAccessLevel.BusinessEntityList:

                foreach (var ah in actionQueueService.InQueueActions)
                {
                    // With a ControllerName, matching is delegated to
                    // ActionHandlerScopeRegistry.IsInScope, using the solution ID, the controller
                    // and the current Sbe configuration name. Without one, only the entity
                    // configuration name is compared, so actions from any page on that entity type
                    // count.
                    if (!String.IsNullOrWhiteSpace(ControllerName))
                    {
                        // Actions without a BusinessEntity are never counted for this scope.
                        if(ah.Value.Any(q => q.BusinessEntity != null && ActionHandlerScopeRegistry.IsInScope(q,
                                        SbeEditState.Solution.Configuration.ID.ToString(), // Solution Context
                                        ControllerName,   // Page Context
                                       SbeEditState.Sbe.Configuration.Name)  // User Focus
                                       ))
                        {
                            return true; // Found an action in our current page context
                        }
                    }
                    else
                    {
                        if(ah.Value.Any(q => q.BusinessEntity != null && q.BusinessEntity.Configuration.Name == SbeEditState.Sbe.Configuration.Name))
                        {
                            return true; // Found an action in our current page context
                        }
                    }
                }
                return false; // if no user actions are in our context, return false
        }
        // Reached only for an AccessType value outside the three named cases.
        return false;

    }

    public enum ActionHandlerAccessLevel
    {
        All,
        BusinessEntity,
        BusinessEntityList
    }
   

    /// <summary>
    /// Unsubscribes the same four handlers that OnInitialized attached.
    /// </summary>
    public void Dispose()
    {
        actionQueueService.OnUserDebounceCompletion -= OnUserDebounceCompletion;
        actionQueueService.OnActionHandlerCompleted -= OnActionHandlerCompleted;
        actionQueueService.OnActionHandlerStarted -= OnActionHandlerStarted;
        ActionHandlerScopeRegistry.OnScopeChanged -= OnScopeChanged;
    }
}
