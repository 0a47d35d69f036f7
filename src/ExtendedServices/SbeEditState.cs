/*
 * Holds the editing state of one business-entity record shown on a card and passes requests
 * between its form components and the action service. Components register their inputs through the
 * write-only Add properties, call the Notify and Click methods, and subscribe to the events; save,
 * save-and-copy and save-and-new events are raised only after ValidateForm passes. The constructor
 * subscribes to the action service's confirm, input, form-submit, download and loading requests.
 * It runs the dialog-style requests one at a time behind a semaphore and stores each request's
 * cancellation source so InvokeCancel can stop it. Assigning Sbe attaches the controller's event
 * triggers, so changing one property can recompute others.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using Silver.Core;
using Silver.Services;
using Silver.Application;
using Silver.BusinessEntities;
using Silver.Configuration;
using System.Collections.Generic;
using Syncfusion.Blazor.Popups;
using System.Threading;
using BlazorAnimate;
using Silver.Models.ViewModels;
using System;
using System.Linq;
using Silver.Models.Actions;
using Silver.Models.Template;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.BusinessControllers;


namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// This works like setstate in reactjs
    /// </summary>
    public class SbeEditState
    {
        readonly IActionService actionService;
        readonly SfDialogService dialogService;
        readonly ISilverJsHandler silverJsHandler;
        IMathService mathService;
        IValueEvaluatorService valueEvaluatorService;
        IActionQueueService actionQueueService;
        public BeViewPeriorityState PeriorityState { get; set; } = null;
        /// <summary>
        /// Cancellation source of the most recent request received from the action service
        /// (confirm, input, form submit, download or loading); InvokeCancel cancels whichever one
        /// was stored last.
        /// </summary>
        private CancellationTokenSource cancelationTokenSource;

        public BeCard Card { get; set; }

        /// <summary>
        /// Write-only registration point for form inputs. The duplicate test uses ReferenceEquals,
        /// so assigning the same component again adds nothing even if its type overrides Equals,
        /// while a distinct component is always added.
        /// </summary>
        public SilverInput AddInputToList
        {
            set
            {
                // Check if the object with the same reference already exists
                if (!FormSilverInputs.Any(x => ReferenceEquals(x, value)))
                {
                    FormSilverInputs.Add(value);
                }
            }
        }
        /// <summary>
        /// Registered lookup inputs are also the ones OnLookupUpdated reloads when a property their
        /// query filters on changes.
        /// </summary>
        public LookupInput AddToLookupInput
        {
            set
            {
                // Check if the object with the same reference already exists
                if (!FormSilverLookupInputs.Any(x => ReferenceEquals(x, value)))
                {
                    FormSilverLookupInputs.Add(value);
                }
            }
        }

        
        public FileInput AddToFileInput
        {
            set
            {
                // Check if the object with the same reference already exists
                if (!FormFileInputs.Any(x => ReferenceEquals(x, value)))
                {
                    FormFileInputs.Add(value);
                }
            }
        }

        public SilverDateRangePicker AddToDateRangePicker
        {
            set
            {
                // Check if the object with the same reference already exists
                if (!DateRangeInputs.Any(x => ReferenceEquals(x, value)))
                {
                    DateRangeInputs.Add(value);
                }
            }
        }

        public SilverSliderRange AddToSilverSliderRanges
        {
            set
            {
                // Check if the object with the same reference already exists
                if (!SilverSliderRanges.Any(x => ReferenceEquals(x, value)))
                {
                    SilverSliderRanges.Add(value);
                }
            } }
        public bool SuppressActionNotification { get; set; } =false;
        public bool SuppressActionError { get; set; }=false;
        public bool ShowAsActionForm { get; set; }=false;
        public SilverBusinessController SilverBc { get; set; }
        private SilverBusinessEntity sbe;
        /// <summary>
        /// A record set here, in the constructor or later (save and new, a reload), gets the
        /// controller's event triggers.
        /// </summary>
        public SilverBusinessEntity Sbe
        {
            get { return sbe; }
            set
            {
                sbe = value;
                // SilverBc must already hold its controller, because SubscribeEventTriggers reads
                // its configuration; handlers are attached to the properties of the record being
                // assigned.
                SubscribeEventTriggers(SilverBc, value);
            }
        }
        public bool SbeChanged { get; set; } = false;
        public event Action<bool> OnSbeChange;
        public event Action<BusinessEntityProperty> OnInvalidProperty;
        public event Action OnDelete;
        public event Action OnSave;
        public event Action OnRefresh;
        public event Action OnRefreshRequest;
        public Errors Errors { get; set; }
        public event Action OnSaveAndCopy;
        public event Action OnSaveAndNew;

        private bool editMode = false;
        public bool EditMode
        {
            get { return editMode; }
            set
            {
                editMode = value;
                // Raised on every assignment, even when the value is unchanged; IsEditMode reads
                // this flag for each property.
                OnEditModeChange?.Invoke();
            }
        }

        /// <summary>
        /// Notifies when an action button on the card has been clicked.
        /// </summary>
        public event Action<CardButton> OnActionButtonClick;
        public event Action<SilverCopyAction> OnCopyActionClick;
        public event Action<UserAction> OnUserActionClick;
        /// <summary>
        /// A subscriber receives the request's TaskCompletionSource and must complete it; the
        /// constructor's handler waits on that task, so a source left uncompleted holds the
        /// interaction lock until the token is cancelled.
        /// </summary>
        public event Action<string, InputAction, TaskCompletionSource<bool>, CancellationTokenSource> OnInputActionRequest;
        public event Action OnCancelClick;
        public event Action OnFormValidated;
        public event Action OnEditModeChange;
        public event Action<string> OnExtendedMethodClick;

        /// <summary>
        /// Form actions are actions application are linked directly in the template form.
        /// </summary>
        public List<UserAction> UserActions { get; set; }

        /// <summary>
        /// Event actions are those linked and configured to events defined in the configuration
        /// </summary>
        public List<EventAction> EventActions { get; set; }
        /// <summary>
        /// Gets the solution associated with this instance.
        /// </summary>
        public SilverSolution Solution { get; private set; }
        public Silver.Models.Dashboard.Grid.GridLayoutModel? SbeDetailsLayout { get; set; } = null;
        public bool DesignerMode { get; set; } = false;
        public Guid StateId { get; set; }
        /// <summary>
        /// A plain delegate property rather than an event, so assigning it replaces any previous
        /// handler; the constructor forwards every loading notification from the action service to
        /// it.
        /// </summary>
        public Action<bool,string, Guid,CancellationTokenSource> OnLoading { get; set; }
        /// <summary>
        /// Same contract as OnInputActionRequest, but the subscriber completes the source with a
        /// SilverActionResult; with no subscriber the request resolves as Cancelled.
        /// </summary>
        public event Action<string, SilverActionRequest, TaskCompletionSource<SilverActionResult>, CancellationTokenSource> OnSbeFormSubmit;
        /// <summary>
        /// Inputs registered through the Add properties; ValidateForm calls Validate on the text,
        /// lookup, file and date-range lists.
        /// </summary>
        public List<SilverInput> FormSilverInputs = new List<SilverInput>();
        public List<LookupInput> FormSilverLookupInputs = new List<LookupInput>();
        public List<FileInput> FormFileInputs = new List<FileInput>();
        public List<SilverDateRangePicker> DateRangeInputs = new List<SilverDateRangePicker>();
        public List<SilverSliderRange> SilverSliderRanges = new List<SilverSliderRange>();

        public bool UpdateOnConfirm { get; set; } = true;
        /// <summary>
        /// Initial and maximum count of 1, so only one confirm, input or form-submit interaction
        /// runs at a time and later requests wait in RunUserInteraction.
        /// </summary>
        private readonly SemaphoreSlim userInteractionSemaphore = new SemaphoreSlim(1, 1);

        public SbeEditState(SilverSolution solution, SilverBusinessController SilverBc, SilverBusinessEntity sbe, BeCard card, IServiceProvider serviceProvider)
        {
            // A new id for each state; it is passed with user actions to the action service and
            // compared in the download handler, so this state downloads only files sent with its
            // own id.
            this.StateId = Guid.NewGuid();
            this.Solution = solution;
            // SilverBc is assigned before Sbe because the Sbe setter subscribes event triggers
            // from the controller's configuration.
            this.SilverBc = SilverBc;
            this.Sbe = sbe;
            // The initializer leaves PeriorityState null, so a fresh instance is created here.
            this.PeriorityState ??= new BeViewPeriorityState();
            this.Card = card;
            mathService = serviceProvider.GetRequiredService<IMathService>();
            actionService = serviceProvider.GetRequiredService<IActionService>();
            actionQueueService = serviceProvider.GetRequiredService<IActionQueueService>();
            dialogService = serviceProvider.GetRequiredService<SfDialogService>();
            silverJsHandler = serviceProvider.GetRequiredService<ISilverJsHandler>();
            // User actions are looked up by the name of the record's configuration.
            UserActions = actionService.GetUserActions(solution, sbe.Configuration.Name);
            valueEvaluatorService = serviceProvider.GetRequiredService<IValueEvaluatorService>();
            // Confirm and alert requests open a dialog centred on screen with the action's button
            // icon and text, and complete the source with the user's answer.
            actionService.OnConfirmActionRequest += (async (AlertAction alertAction, TaskCompletionSource<bool> taskCompletionSource, CancellationTokenSource ct) =>
            {
                await RunUserInteraction(async () =>
                {
                    cancelationTokenSource = ct;
                    DialogOptions opt = new DialogOptions()
                    {
                        Position = new PositionDataModel() { X = "center", Y = "center" },

                        PrimaryButtonOptions = new DialogButtonOptions() { IconCss = alertAction.ConfirmButtonStyle.Icon, Content = alertAction.ConfirmButtonStyle.ButtonText }
                    };
                    bool result;
                    // A ConfirmAction gets a discard button and returns the user's choice; any
                    // other alert only needs acknowledging, so its result is always true.
                    if (alertAction is ConfirmAction confirmAction)
                    {
                        opt.CancelButtonOptions = new DialogButtonOptions() { IconCss = confirmAction.DiscardButtonStyle.Icon, Content = confirmAction.DiscardButtonStyle.ButtonText };
                        await Task.Delay(100);
                        result = await dialogService.ConfirmAsync(alertAction.Message.Result.ToString(), alertAction.Title.Result.ToString(), opt);
                    }
                    else
                    {
                        await dialogService.AlertAsync(alertAction.Message.Result.ToString(), alertAction.Title.Result.ToString(), opt);
                        result = true;
                    }
                    // TrySetResult leaves an already completed source unchanged instead of
                    // throwing.
                    taskCompletionSource.TrySetResult(result);


                }, ct.Token);
            });
            // Input requests are handed to OnInputActionRequest subscribers, which are given the
            // source to complete.
            actionService.OnInputActionRequest += (async (string userActionId, InputAction inputAction, TaskCompletionSource<bool> taskCompletionSource, CancellationTokenSource ct) =>
            {
                await RunUserInteraction(async () =>
                {
                    cancelationTokenSource = ct;
                    await Task.Delay(100);
                    // With nobody listening, the request completes as false and the interaction
                    // ends at once.
                    if (OnInputActionRequest == null)
                    {
                        taskCompletionSource.TrySetResult(false);
                        return;
                    }
                    else
                    {
                        OnInputActionRequest(userActionId, inputAction, taskCompletionSource, ct);
                    }
                    // Keeps the semaphore held until the subscriber answers; if the token is
                    // cancelled first, WaitAsync throws OperationCanceledException, which
                    // RunUserInteraction swallows before releasing the lock.
                    await taskCompletionSource.Task.WaitAsync(ct.Token);
                }, ct.Token);

            });


            actionService.OnSbeFormSubmit += (async (string userActionId, SilverActionRequest updateEntityformAction, TaskCompletionSource<SilverActionResult> taskCompletionSource, CancellationTokenSource ct) =>
            {
                await RunUserInteraction(async () =>
                {
                    cancelationTokenSource = ct;
                    await Task.Delay(100);
                    if (OnSbeFormSubmit == null)
                    {
                        taskCompletionSource.TrySetResult(new SilverActionResult() { Result = SilverActionResult.SilverActionsResults.Cancelled });
                        return;
                    }
                    else
                    {
                        OnSbeFormSubmit(userActionId, updateEntityformAction, taskCompletionSource, ct);
                    }
                    
                    // As with input requests, the lock is held until the subscriber completes the
                    // source or the token is cancelled.
                    await taskCompletionSource.Task.WaitAsync(ct.Token);
                }, ct.Token);

            });

            // Download requests do not take the interaction lock, and the bytes are written
            // through the JS handler only when the request's state id equals this StateId.
            actionService.OnDownloadFile += (async (Guid stateid, string filename, byte[] data, TaskCompletionSource<bool> taskCompletionSource, CancellationTokenSource ct) =>
            {
                cancelationTokenSource = ct;
                if (this.StateId == stateid)
                {
                    await silverJsHandler.DownloadFileFromByteArray(filename, data);
                    taskCompletionSource.SetResult(true);
                    
                }
            });

            // Loading notifications are forwarded to OnLoading without filtering, together with
            // the state id they carry, so a listener can tell which state they belong to.
            actionService.OnLoading += ((bool state, string message, Guid stateId, CancellationTokenSource ct) =>
            {
                cancelationTokenSource = ct;
                OnLoading?.Invoke(state, message, stateId, ct);
            });

           




            // When the main entity maps a details-page layout, the chosen grid layout is the one
            // with that Id for the same business-entity name; with no match SbeDetailsLayout stays
            // null.
            if (SilverBc.MainBusinessEntity.ConfigurationMapping.DetailsPageLayout != null)
            {
                ISolutionService solutionService = serviceProvider.GetRequiredService<ISolutionService>();
                var configurations = solutionService.GetSolutionConfigurations(solution);
                if (configurations.BusinessEntityGridLayouts != null)
                {
                    SbeDetailsLayout = configurations.BusinessEntityGridLayouts.FirstOrDefault(x => x.Id == SilverBc.MainBusinessEntity.ConfigurationMapping.DetailsPageLayout && x.BusinessEntity == SilverBc.MainBusinessEntity.Configuration.BusinessEntityName);
                }
            }

        }

        /// <summary>
        /// For each record property named as a SubscriberName in the controller's event triggers,
        /// attaches a value-change handler that recomputes the target properties of those triggers.
        /// </summary>
        private void SubscribeEventTriggers(SilverBusinessController silverBc, SilverBusinessEntity sbe)
        {
            // A missing or empty trigger list attaches nothing.
            if((silverBc.Configuration.EventTriggers!=null)
                && (silverBc.Configuration.EventTriggers.EventTrigger.Count>0))
            {
                foreach (BusinessEntityProperty property in sbe.Data.Properties)
                {
                    // Matching is by the property's base mapping name, so one changed property can
                    // drive several triggers.
                    List<Silver.Models.EditModel.EventTrigger> subscriberEventTrigger=silverBc.Configuration.EventTriggers.EventTrigger.Where(x => x.SubscriberName == property.BaseMappingBaseEntityPropertyName).ToList();
                    if (subscriberEventTrigger.Count > 0)
                    {
                        // One action per subscribing property; its local variable
                        // Local:<configuration name> exposes the record data to GetParameterValue
                        // when dynamic values are resolved.
                        BaseAction action = new BaseAction();
                        action.LocalVariables.Add(new ActionVariable(action, "Local:" + sbe.Configuration.Name, sbe.Data, ActionVariableTypes.BusinessEntityData));
                        property.OnValueChange += () =>
                        {
                            foreach (Silver.Models.EditModel.EventTrigger eventTrigger in subscriberEventTrigger)
                            {
                            BusinessEntityProperty? bep = sbe.Data.Property(eventTrigger.TargetName);


                            // Only triggers whose ValueType is dynamic change a value; all others
                            // are passed over.
                            if (eventTrigger.ValueType== "dynamic")
                                {
                                    string value = valueEvaluatorService.GetParameterValue(eventTrigger.DynamicValue, action);
                                    // By C# precedence this reads float OR (int AND not
                                    // TreatAsBoolean): float targets always go through the math
                                    // service, int targets only when not treated as booleans, and
                                    // boolean-treated ints fall through to the plain string
                                    // assignment below.
                                    if (bep.Mapping.DataType == "float"
                                        || bep.Mapping.DataType == "int"
                                        && bep.Mapping.Base.TreatAsBoolean == false)
                                    {
                                        // The evaluated string is calculated as an expression; a
                                        // failed calculation leaves the target unchanged, and a
                                        // result whose text equals the current value causes no
                                        // assignment.
                                        SilverActionResult pResult = mathService.CalculateExpression(value);
                                        if (pResult.Result == SilverActionResult.SilverActionsResults.Success)
                                        {
                                            if (bep.ValueToString != pResult.ResultObject.ToString())
                                            {
                                                if (bep.Mapping.DataType == "int")
                                                {
                                                    // Min and max apply only when they are boxed
                                                    // doubles, and Convert.ToInt32 rounds halves to
                                                    // even. Example: a result of 12 with MinValue 0.0
                                                    // and MaxValue 10.0 gives v = 12, then 10 is stored;
                                                    // a MinValue of 2.5 becomes 2.
                                                    int v = Convert.ToInt32(pResult.ResultObject);
                                                    if (bep.Mapping.Input.MinValue is double vMin&& v<Convert.ToInt32(vMin))
                                                    {
                                                        v = Convert.ToInt32(vMin);
                                                    }

                                                    if (bep.Mapping.Input.MaxValue is double vMax && v > Convert.ToInt32(vMax))
                                                    {
                                                        v = Convert.ToInt32(vMax);
                                                    }
                                                    bep.Value = v;
                                                }
                                                else
                                                {
                                                    // Same clamping without rounding: a result of 10.7
                                                    // with MaxValue 10.5 stores 10.5.
                                                    double v = Convert.ToDouble(pResult.ResultObject);
                                                    if (bep.Mapping.Input.MinValue is double vMin && v < vMin)
                                                    {
                                                        v = vMin;
                                                    }

                                                    if (bep.Mapping.Input.MaxValue is double vMax && v > vMax)
                                                    {
                                                        v = vMax;
                                                    }
                                                    bep.Value = v;
                                                }
                                            }
                                        }
                                    }
                                    else if (bep.Mapping.DataType == "datetime"
                                        || bep.Mapping.DataType == "date")
                                    {

                                        // Date targets are set only when the string parses; an
                                        // unparsable result leaves the old value.
                                        if (DateTime.TryParse(value, out DateTime dt))
                                        {
                                            bep.Value = dt;
                                        }
                                    }
                                    else
                                    {
                                        // Any other type, including ints treated as booleans,
                                        // receives the evaluated string as it is.
                                        bep.Value = value;
                                    }
                                }
                            }
                        };
                    }

                }


            }
        }



        /// <summary>
        /// Sets SbeChange and notifies the change
        /// </summary>
        public void SetSbeChange(bool change)
        {
            // The event fires on every call, even when the flag does not change.
            SbeChanged = change;
            OnSbeChange?.Invoke(SbeChanged);
        }



        public void InvokeCancel()
        {
            // With no stored source, or one already cancelled, nothing happens; cancelling ends a
            // pending interaction that waits on that token.
            if (cancelationTokenSource != null && !cancelationTokenSource.IsCancellationRequested)
            {
                cancelationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Serializes user interactions through the semaphore. If the token is cancelled while
        /// waiting for the lock, the interaction never runs, and a cancellation thrown inside it is
        /// swallowed. The lock is released in finally, so a failed or cancelled interaction does
        /// not block later ones.
        /// </summary>
        private async Task RunUserInteraction(Func<Task> interaction, CancellationToken cancellationToken)
        {
            try
            {
                await userInteractionSemaphore.WaitAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            try
            {

                await interaction();
            }
            catch (OperationCanceledException)
            {

            }
            finally
            {
                userInteractionSemaphore.Release();
            }

        }
        /// <summary>
        /// Notifies when an action button on the card has been clicked.
        /// </summary>
        /// <param name="button">The card button that was clicked.</param>
        public void NotifyActionButtonClick(CardButton button)
        {
            OnActionButtonClick?.Invoke(button);
        }
        public void ClickSilverCopyAction(SilverCopyAction sca)
        {
            OnCopyActionClick?.Invoke(sca);
        }

        public async Task ClickUserActionButton(UserAction ua)
        {
            // The callback runs the action with this StateId, which ties any download it triggers
            // back to this state; OnUserActionClick is raised only after the awaited run
            // completes.
            await ActionHandlerScopeRegistry.RunUserAction(
                actionQueueService,
                ua,
                Sbe.Data,
                Solution.Configuration.ID.ToString(),
                SilverBc.Name,
                Sbe.Configuration.Name,
                () => actionService.RunUserAction(Solution, ua, Sbe.Data, StateId));

            OnUserActionClick?.Invoke(ua);
        }



        public void NotifyOnRefresh()
        {
            OnRefresh?.Invoke();
        }

        public void RequestRefresh()
        {
            OnRefreshRequest?.Invoke();
        }
        public void ClickCancel()
        {
            OnCancelClick?.Invoke();
        }

        public async Task NotifyOnSave()
        {

            // Raises OnSave only when every registered input validates; otherwise no save event is
            // raised.
            bool isValid = await ValidateForm();
            if (isValid)
            {
                OnSave?.Invoke();
            }
        }

        public void NotifyOnDelete()
        {
            OnDelete?.Invoke();
        }

        public async Task NotifyOnSaveAndCopy()
        {

           bool isValid= await ValidateForm();
            if(isValid)
            {
                OnSaveAndCopy?.Invoke();
            }
        }


        public async Task NotifyOnSaveAndNew()
        {
            bool isValid = await ValidateForm();
            if(isValid)
            {
                OnSaveAndNew?.Invoke();
            }
          
        }

        public void NotifyOnExtendedMethodClick(string extendedMethodName)
        {
            OnExtendedMethodClick?.Invoke(extendedMethodName);
        }
        public async Task OnLookupUpdated(string propertyName, object value, object lookupValue)
        {
            
            // Stores both the key value and its lookup value, then reloads every other lookup
            // whose query filter depends on this property.
            BusinessEntityProperty bep = this.Sbe.Data.Property(propertyName);
            bep.Value = value;
            bep.LookUpValue = lookupValue;
            // A property depends on the changed one when its lookup query has a where-append with
            // FieldValueFunction BusinessEntityProperty:<mapping name>; for example, changing
            // Country reloads a City lookup filtered on BusinessEntityProperty:Country.
            var propertiesToUpdate = this.Sbe.Data.Properties.Where(x => x.Mapping.Input.LookUp != null
            && x.Mapping.Input.LookUp.Domains.OleDB.QueryExtensions.Where.Appends.Any(e => e.FieldValueFunction == "BusinessEntityProperty:" + bep.MappingPropertyName));
            if (propertiesToUpdate != null)
            {              
                foreach (var lookupInput in this.FormSilverLookupInputs)
                {
                    if (propertiesToUpdate.Any(x => x == lookupInput.Sbep))
                    {
                        // Only lookup inputs registered through AddToLookupInput are reloaded, one
                        // after another.
                        await lookupInput.LoadLookup (false);
                    }
                }

            }
            // The change is flagged after the reloads finish.
            this.SetSbeChange(true);
        }

        public void UpdateItem(string propertyName, object value)
        {
            BusinessEntityProperty bep = this.Sbe.Data.Property(propertyName);
            bep.Value = value;
            SetSbeChange(true);
        }
        public void UpdateItems(Dictionary<string,object> properties)
        {

            // All values are written first, and one change notification follows instead of one per
            // property.
            foreach(var property in properties)
            {
                BusinessEntityProperty bep = this.Sbe.Data.Property(property.Key);
                bep.Value = property.Value;
            }
            SetSbeChange(true);

        }

        public async Task<bool> ValidateForm()
        {
            bool isValid = true;

            // Each list is walked to the end instead of stopping at the first failure, so Validate
            // is called on every input in it.
            foreach(var item in FormSilverInputs)
            {
                if(item.Validate()==false) 
                {
                    isValid = false;
                }
            }

            foreach (var item in FormSilverLookupInputs)
            {
                if (item.Validate() == false)
                {
                    isValid = false;
                }
            }

            foreach (var item in FormFileInputs)
            {
                if (item.Validate() == false)
                {
                    isValid = false;
                }
            }

            foreach (var item in DateRangeInputs)
            {
                if (item.Validate() == false)
                {
                    isValid = false;
                }
            }
            // Raised whether or not validation passed.
            OnFormValidated?.Invoke();
            return isValid;
        }

        #region Sbe functions
        /// <summary>
        /// HideFromUI wins over everything else; otherwise ShowOnAddNew applies while adding and
        /// ShowOnUpdate while updating, and any other edit mode shows the property.
        /// </summary>
        public bool IsVisible(BusinessEntityProperty sbep)
        {
            if (sbep.HideFromUI)
            {
                return false;
            }
            else if (Sbe.Data.EditMode == EditModes.AddNew && sbep.Mapping.Input.ShowOnAddNew == false)
            {
                return false;
            }
            else if (Sbe.Data.EditMode == EditModes.Update && sbep.Mapping.Input.ShowOnUpdate == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A property is editable only if it is not read-only, the state is in edit mode and, when
        /// updating, EditableOnUpdate is not false; while adding, EditableOnUpdate is ignored.
        /// </summary>
        public bool IsEditMode(BusinessEntityProperty sbep)
        {
            if (sbep.ReadOnly)
            {
                return false;
            }
            else if (EditMode == false)
            {
                return false;
            }
            else if (Sbe.Data.EditMode == EditModes.Update && sbep.Mapping.Input.EditableOnUpdate == false)
            {
                return false;
            }



            return true;


        }
        #endregion
    }

}
