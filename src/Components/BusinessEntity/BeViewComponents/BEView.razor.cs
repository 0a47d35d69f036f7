/*
 * Drives the view and edit cycle of one business record held in a cascaded edit state. The
 * component listens to that state's events and turns delete, save and discard requests into one
 * shared confirmation dialog. The chosen action is carried out through the controller and action
 * services, and the parent is told through OnCompelete when the work ends. Handlers are bound to
 * one edit-state instance at a time and removed when the instance changes or the component is
 * disposed. Save is the common step of the save, save-and-copy and save-and-new paths, which read
 * the errors it leaves to decide whether to go on. Copy actions fill a separate edit state for a
 * new record of another controller.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Core;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Models.Template;
using Silver.Services;
using Syncfusion.Blazor.Popups;
using static Silver.Models.Template.CardButton;

#pragma warning disable CS8618 // Non-nullable field is uninitialized. Consider declaring as nullable.

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

public partial class BEView: SilverSolutionComponentBase, IDisposable
{
    /// <summary>
    /// Records which request the open dialog belongs to; Cancel reads it to decide whether the
    /// change flag must stay set.
    /// </summary>
    enum ConfirmationType
    {
        Save,
        Discard,
        Delete
    }
    
    [Inject] private ISolutionService solutionService{ get; set; }
    [Inject] private IServiceProvider serviceProvider { get; set; }
    [Inject] private IActionService actionService { get; set; }
    [Inject] private IUserService userService { get; set; }
    [Inject] private IInteractiveAuthorizationOperations AuthorizationOperations { get; set; }
    [Inject] private IControllerService controllerService { get; set; }
    [CascadingParameter(Name ="SbeEditState")] public SbeEditState? SbeEditState { get; set; }
    /// <summary>
    /// Text and visibility of the single dialog; each request overwrites message, title, OK text
    /// and type, so only the latest request is pending.
    /// </summary>
    private string confirmationMessage = "";
    private string confirmationTitle = "";
    private string confirmationOkMessage = "";
    private string confirmationCancelMessage = "Cancel";
    private bool showConfirmation = false;
    private ConfirmationType confirmationType;
    /// <summary>
    /// Replaced with a new list by each Save and Delete; callers test its count after Save to learn
    /// whether the store accepted the record.
    /// </summary>
    public Errors errors { get; set; }
    private bool IsLoading = true;

    /// <summary>
    /// Filled by RunCopyAction; CopyActionEditState below is a separate edit state for the target
    /// record, apart from the cascaded one.
    /// </summary>
    private SilverCopyAction SelectedCopyAction { get; set; }
    private SilverBusinessController SelectedCopyActionBC { get; set; }
    private SilverBusinessEntity SelectedCopyActionSbe { get; set; }

    public SbeEditState CopyActionEditState { get; set; }

    [Parameter]
    public EventCallback<string> OnCompelete {get;set;}
    
    /// <summary>
    /// The instance the handlers are attached to, kept apart from the parameter so they can still
    /// be detached from it after the cascade supplies a new one.
    /// </summary>
    private SbeEditState? subscribedEditState;

    /// <summary>
    /// Runs on every parameter update; SubscribeToEvents does nothing for an instance it already
    /// holds, so repeated updates add no duplicate handlers.
    /// </summary>
    protected override void OnParametersSet()
    {
        SubscribeToEvents();
        IsLoading = false;
    }

    private void SubscribeToEvents()
    {
        // Same reference means the handlers are already attached; attaching again would run each
        // handler twice per event.
        if (subscribedEditState == SbeEditState) return;

        // Detaching from the previous instance first stops the old state from calling into this
        // component.
        UnsubscribeFromEvents();
        subscribedEditState = SbeEditState;

        SbeEditState.OnDelete += HandleDelete;
        SbeEditState.OnSaveAndCopy += HandleSaveAndCopy;
        SbeEditState.OnSaveAndNew += HandleSaveAndNew;
        SbeEditState.OnSave += HandleSave;
        SbeEditState.OnCopyActionClick += HandleCopyActionClick;
        SbeEditState.OnCancelClick += HandleCancelClick;
        SbeEditState.OnSbeChange += HandleSbeChange;
        SbeEditState.OnUserActionClick += HandleUserActionClick;

        SbeEditState.OnActionButtonClick += HandleActionButton;
    }

    /// <summary>
    /// Events may be raised outside the renderer's context, so handlers route work through
    /// InvokeAsync.
    /// </summary>
    private void HandleDelete() => InvokeAsync(ConfirmDelete);
    private void HandleSaveAndCopy() => InvokeAsync(SaveAndCopy);
    private void HandleSaveAndNew() => InvokeAsync(SaveAndNew);
    private void HandleSave() => ConfirmFormSubmit();
    private void HandleCopyActionClick(SilverCopyAction silverCopyAction) => RunCopyAction(silverCopyAction);
    private async void HandleCancelClick() => await CancelEdit();
    private void HandleSbeChange(bool sbeChanged) => InvokeAsync(StateHasChanged);
    // A user action may have changed the record; raising the change again redraws its inputs.
    private void HandleUserActionClick(UserAction userAction) => SbeEditState.SetSbeChange(SbeEditState.SbeChanged);

    private void UnsubscribeFromEvents()
    {
        // Nothing attached, as on first use or after disposal; a second call is therefore a no-op.
        if (subscribedEditState is null) return;

        subscribedEditState.OnDelete -= HandleDelete;
        subscribedEditState.OnSaveAndCopy -= HandleSaveAndCopy;
        subscribedEditState.OnSaveAndNew -= HandleSaveAndNew;
        subscribedEditState.OnSave -= HandleSave;
        subscribedEditState.OnCopyActionClick -= HandleCopyActionClick;
        subscribedEditState.OnCancelClick -= HandleCancelClick;
        subscribedEditState.OnSbeChange -= HandleSbeChange;
        subscribedEditState.OnUserActionClick -= HandleUserActionClick;

        subscribedEditState.OnActionButtonClick -= HandleActionButton;

        // Cleared so the next SubscribeToEvents sees a different instance and attaches again.
        subscribedEditState = null;
    }


    /// <summary>
    /// Detaching here keeps the edit state from invoking handlers on a disposed component.
    /// </summary>
    public void Dispose()
    {
        UnsubscribeFromEvents();
    }

    /// <summary>
    /// Only fills and shows the dialog; nothing is written. For a record in AddNew mode it reads
    /// "Add Confirmation" with an "Add" button, otherwise "Update confirmation!" with "Update".
    /// </summary>
    private void ConfirmFormSubmit()
    {
        Console.WriteLine($"ConfirmFormSubmit:BeView");
        confirmationMessage = SbeEditState.Sbe.Data.EditMode == EditModes.AddNew ? 
            $"Do you want to add this {SbeEditState.Sbe.Name}?" : 
            $"Do you confirm this update?";
        confirmationTitle = SbeEditState.Sbe.Data.EditMode == EditModes.AddNew ? "Add Confirmation" : "Update confirmation!";
        confirmationOkMessage = SbeEditState.Sbe.Data.EditMode == EditModes.AddNew ? "Add" : "Update";
        confirmationType = ConfirmationType.Save;
        showConfirmation = true;
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// With edits pending in edit mode, the dialog opens and edit mode stays on. In view mode or
    /// with no changes, edit mode ends and the parent is told at once with no argument.
    /// </summary>
    private async Task CancelEdit()
    {
        // Unsaved changes are dropped only through the discard confirmation.
        if (SbeEditState.EditMode && SbeEditState.SbeChanged)
        {
            confirmationMessage = "Do you want to discard your changes?";
            confirmationTitle = "Discard changes";
            confirmationOkMessage = "Discard";
            confirmationType = ConfirmationType.Discard;
            showConfirmation = true;
            await InvokeAsync(StateHasChanged);
            return;
        }
        SbeEditState.EditMode = false;
        await OnCompelete.InvokeAsync();
    }

    private void ConfirmDelete()
    {
        Console.WriteLine($"ConfirmDelete:BeView");
        confirmationMessage = $"Do you confirm to delete this item?";
        confirmationTitle = $"Delete {SbeEditState.Sbe.Name}";
        confirmationOkMessage = "Delete";
        confirmationType = ConfirmationType.Delete;
        showConfirmation = true;
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The mode is read before the upsert and chooses the event afterwards: AddNew runs OnCreate,
    /// any other mode runs OnChange.
    /// </summary>
    private async Task Save()
    {
        Console.WriteLine($"Save:BeView");
        showConfirmation = false;
        var editMode = SbeEditState.Sbe.Data.EditMode;
        // A fresh list, so checks after Save see only this attempt's errors.
        errors = new Errors();
        // When UpdateOnConfirm is false nothing is written; the method only leaves edit mode and
        // clears the change flag.
        if (SbeEditState.UpdateOnConfirm)
        {
            await controllerService.UpsertSbeAsync(SbeEditState.Sbe, SbeEditState.SuppressActionNotification, SbeEditState.SuppressActionError);
            // Controller errors are copied so callers need only this component's list; a count of
            // zero means the upsert succeeded.
            errors.AddRange(controllerService.Errors);
            if (controllerService.Errors.Count == 0)
            {
                if (editMode == EditModes.AddNew)
                {
                    await actionService.RunEventAction(SbeEditState.Solution, SbeEditState.Sbe, EventActionType.OnCreate);
                }
                else
                {
                    await actionService.RunEventAction(SbeEditState.Solution, SbeEditState.Sbe, EventActionType.OnChange);
                }
            }
            else
            {
                // A refused save stays in edit mode with its changes.
                return;
            }
        }
        // Reached after a successful write or when no write was asked for.
        SbeEditState.EditMode = false;
        SbeEditState.SetSbeChange(false);
    }

    /// <summary>
    /// Tells the parent with the argument "saved", whereas the cancel, discard and delete paths
    /// pass none.
    /// </summary>
    private async Task SaveAndReturn()
    {
        await Save();
        // A save that the store refused is not reported as saved; its errors stay in view.
        if (errors.Count == 0) await OnCompelete.InvokeAsync(@"saved");

    }

    /// <summary>
    /// Fetches the stored copy by identifier through the authorization wrapper; if the fetch fails,
    /// the current record and its edits remain.
    /// </summary>
    private async Task ReloadSbe()
    {
        var entity = await AuthorizationOperations.RunAsync(async () => await controllerService.GetSbeAsync(SbeEditState.SilverBc, SbeEditState.Sbe.Data.EntityIdentifier));
        if (entity.Succeeded)
        {
            SbeEditState.Sbe = entity.Value;
        }
    }

    /// <summary>
    /// An invalid form only redraws to show its messages; nothing is saved.
    /// </summary>
    private async Task SaveAndCopy()
    {
        var isFormValid = await SbeEditState.ValidateForm();
        if (!isFormValid)
        {
            await InvokeAsync(StateHasChanged);
            return;
        }
        await Save();
        // A refused save keeps the record and shows its errors.
        if (errors.Count > 0)
        {
            await InvokeAsync(StateHasChanged);
            return;
        }
        // With the key cleared and the mode set to AddNew, the saved values become an unsaved new
        // record, so its next Save runs OnCreate.
        SbeEditState.Sbe.Data.KeyProperty.Value = null;
        SbeEditState.Sbe.Data.EditMode = EditModes.AddNew;
        SbeEditState.EditMode = true;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Same validation and save as SaveAndCopy, then a blank record replaces the saved one.
    /// </summary>
    private async Task SaveAndNew()
    {
        var isFormValid = await SbeEditState.ValidateForm();
        if (!isFormValid)
        {
            await InvokeAsync(StateHasChanged);
            return;
        }
        await Save();
        // A refused save keeps the record and shows its errors.
        if (errors.Count > 0)
        {
            await InvokeAsync(StateHasChanged);
            return;
        }

        var sbe = await AuthorizationOperations.RunAsync(async () => await controllerService.GetNewSbe(SbeEditState.SilverBc));
        // If the blank record cannot be fetched, the saved record stays shown with edit mode off,
        // as Save left it.
        if (sbe.Succeeded)
        {
            SbeEditState.Sbe = sbe.Value;
            SbeEditState.EditMode = true;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Dropping edits means replacing the record with its stored copy, then clearing the flag
    /// directly, closing the dialog and telling the parent.
    /// </summary>
    private async Task Discard()
    {
        await ReloadSbe();
        SbeEditState.SbeChanged = false;
        showConfirmation = false;
        StateHasChanged();
        await OnCompelete.InvokeAsync();
    }

    private async Task Delete()
    {
        // The controller's errors are copied before the result is checked, so a refused delete
        // still shows them.
        var res = await controllerService.DeleteSbeAsync(SbeEditState.Sbe.Data);
        errors = new Errors();
        errors.AddRange(controllerService.Errors);
        showConfirmation = false;
        await InvokeAsync(StateHasChanged);
        // A refused delete keeps the record in view with its errors; the delete action runs only
        // after a delete.
        if (res.Result != SilverActionResult.SilverActionsResults.Success) return;
        await actionService.RunEventAction(SbeEditState.Solution, SbeEditState.Sbe, EventActionType.OnDelete);

        await OnCompelete.InvokeAsync();
    }

    private async Task Cancel()
    {
        // Cancelling a save or discard keeps the change flag set so the edits are still treated as
        // unsaved; cancelling a delete changes nothing.
        if (confirmationType != ConfirmationType.Delete)
            SbeEditState.SbeChanged = true;
        // Every cancel closes the dialog and tells the parent, whatever the request type.
        showConfirmation = false;
        await OnCompelete.InvokeAsync();
    }

    /// <summary>
    /// Builds a blank entity from the target controller's main configuration, fills it from the
    /// current record and opens it in a new edit state.
    /// </summary>
    private void RunCopyAction(SilverCopyAction silverCopyAction)
    {
        Console.WriteLine("RunCopyAction:BeView");
        SelectedCopyActionBC = controllerService.GetController(silverCopyAction.TargetBusinessControllerName);
        SelectedCopyActionSbe = SelectedCopyActionBC.InstantiateSilverBusinessEntity(SelectedCopyActionBC.MainBusinessEntity.Configuration);
        SelectedCopyActionSbe.Data = SelectedCopyActionBC.InstantiateBusinessEntity(SelectedCopyActionBC.MainBusinessEntity.Data.Configuration, true);

        BeCard? beCardTemplate = null;
        if (SelectedCopyActionBC.MainBusinessEntity.Data.Configuration.CardTemplate != null)
        {
            var solutionConfigurations = solutionService.GetSolutionConfigurations(SbeEditState.Solution);
            // Templates are matched by the string form of ControlId; with no match the new edit
            // state gets no card template.
            beCardTemplate = solutionConfigurations.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == SelectedCopyActionBC.MainBusinessEntity.Data.Configuration.CardTemplate);
        }

        foreach (var transformation in silverCopyAction.Transformations)
        {
            // A transformation without a source or target name is reported and skipped, but the
            // rest are still applied, so the copy can be partial.
            if (transformation.PropertyName is null || transformation.PropertyName == "" || transformation.TargetProperty is null || transformation.TargetProperty == "")
            {
                userService.SetNotification(new Notification
                {
                    Title = "Copy Action failed!",
                    Message = "Transformation is not configured properly. please check the configuration",
                    TypeOfNotification = INotification.NotificationType.Warning
                });
                continue;
            }

            var targetProperty = SelectedCopyActionSbe.Data.Property(transformation.TargetProperty);
            // The value and lookup value come from the source property named PropertyName.
            targetProperty.Value = SbeEditState.Sbe.Data.Property(transformation.PropertyName).Value;
            targetProperty.LookUpValue = SbeEditState.Sbe.Data.Property(transformation.PropertyName).LookUpValue;
            // Matching is by exact string. "required" and "prohibited" set both the property and
            // its mapping; "optional" and "suppress" set only the property's HideFromUI; other
            // values keep the defaults.
            switch (transformation.UserInput)
            {
                case "optional":
                    targetProperty.HideFromUI = false;
                    break;
                case "required":
                    targetProperty.Required = targetProperty.Mapping.Input.Required = true;
                    targetProperty.HideFromUI = targetProperty.Mapping.HideFromUI = false;
                    break;
                case "suppress":
                    targetProperty.HideFromUI = true;
                    break;
                case "prohibited":
                    targetProperty.ReadOnly = targetProperty.Mapping.Input.ReadOnly = true;
                    break;
                default:
                    break;  
            }
        }

        // The new state starts in edit mode, and the redraw shows the copy for input.
        CopyActionEditState = new SbeEditState(SbeEditState.Solution, SelectedCopyActionBC, SelectedCopyActionSbe, beCardTemplate, serviceProvider);
        CopyActionEditState.EditMode = true;
        InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// Copy is handled the same as SaveAndCopy. Delete only opens the confirmation, and Edit only
    /// switches edit mode on.
    /// </summary>
    async private void HandleActionButton(CardButton cb)
    {
        switch (cb.GetButtonMode())
        {
            case BeViewButtonMode.Edit:
                SbeEditState.EditMode = true;
                break;
            case BeViewButtonMode.Cancel:
                await CancelEdit();
                break;
            case BeViewButtonMode.Delete:
                ConfirmDelete();
                break;
            case BeViewButtonMode.Copy:
            case BeViewButtonMode.SaveAndCopy:
                await SaveAndCopy();
                break;
            case BeViewButtonMode.SaveAndNew:
                await SaveAndNew();
                break;
                default:
                break;

        }
        // Redraws after every mode, including unknown ones that did nothing.
        await InvokeAsync(StateHasChanged);

    }

}
