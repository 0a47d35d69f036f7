/*
 * Executes configured user actions and event actions against a record. RunUserAction optionally
 * queues the run, then walks its steps through RunStep. Steps that need the user (confirm, input,
 * form, download) are raised as events and awaited through Ask, and steps that change a stored
 * record save it through Store. Values come from templates filled by Evaluate and are typed by
 * SetProperty. One CancellationTokenSource per run is shared by the queue handler, the loading
 * event and every request, so cancelling it ends the run as Cancelled.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using Silver.Application;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Utilities;

namespace Silver.Services.Implementation
{
    /// <summary>
    /// Runs user actions step by step and the SetProperty steps of event actions. Registered transient, so
    /// only the edit state that owns an instance hears its requests; a request nobody hears is declined.
    /// </summary>
    public class ActionService : IActionService
    {
        /// <summary>
        /// Name under which the record is added to a step's local variables before its templates
        /// are filled.
        /// </summary>
        private const string EntityVariable = "Local:Entity";

        private readonly IControllerService controllerService;
        private readonly IUserService userService;
        private readonly IActionQueueService actionQueueService;
        private readonly IValueEvaluatorService valueEvaluatorService;
        private readonly IMathService mathService;

        public ActionService(IControllerService controllerService, IUserService userService, IActionQueueService actionQueueService,
            IValueEvaluatorService valueEvaluatorService, IMathService mathService)
        {
            this.controllerService = controllerService;
            this.userService = userService;
            this.actionQueueService = actionQueueService;
            this.valueEvaluatorService = valueEvaluatorService;
            this.mathService = mathService;
        }

        public event Action<AlertAction, TaskCompletionSource<bool>, CancellationTokenSource> OnConfirmActionRequest;
        public event Action<string, InputAction, TaskCompletionSource<bool>, CancellationTokenSource> OnInputActionRequest;
        public event Action<string, SilverActionRequest, TaskCompletionSource<SilverActionResult>, CancellationTokenSource> OnSbeFormSubmit;
        public event Action<Guid, string, byte[], TaskCompletionSource<bool>, CancellationTokenSource> OnDownloadFile;
        public event Action<bool, string, Guid, CancellationTokenSource> OnLoading;

        /// <summary>
        /// Entity names match ignoring case, and the actions keep the solution's order.
        /// </summary>
        public List<UserAction> GetUserActions(SilverSolution solution, string entityName)
            => solution.UserActions
                .Where(ua => string.Equals(ua.EntityName, entityName, StringComparison.OrdinalIgnoreCase)).ToList();

        /// <summary>
        /// Both checks run synchronously through EvaluateCondition, so an empty condition means
        /// visible or enabled.
        /// </summary>
        public Task<bool> EvaluateUserActionVisibility(SilverSolution solution, UserAction userAction, IBusinessEntity data)
            => Task.FromResult(EvaluateCondition(userAction.VisibilityCondition, data));

        public Task<bool> EvaluateUserActionEnable(SilverSolution solution, UserAction userAction, IBusinessEntity data)
            => Task.FromResult(EvaluateCondition(userAction.EnableCondition, data));

        /// <summary>
        /// Runs the steps in order on a copy of each step; a queued run stays in the queue until it ends, however it ends.
        /// </summary>
        public async Task<SilverActionResult> RunUserAction(SilverSolution solution, UserAction userAction, IBusinessEntity data, Guid stateId)
        {
            var cts = new CancellationTokenSource();
            ActionHandler actionHandler = null;
            // Direct runs get no handler, so CancelAction cannot reach them. Other runs are
            // registered under the scope set by ActionHandlerScopeRegistry.RunUserAction, if there
            // is one.
            if (userAction.ActionRunType != ActionRunType.Direct)
            {
                actionHandler = actionQueueService.Enqueue(userService.GetLoggedInUser(), userAction, data, cts);
                ActionHandlerScopeRegistry.Register(actionHandler);
            }
            // Subscribers receive the run's token source along with the loading flag.
            OnLoading?.Invoke(true, userAction.Name, stateId, cts);
            try
            {
                foreach (var configuredStep in userAction.Steps)
                {
                    // Cancellation is checked before each step. A cancel during a step surfaces as
                    // OperationCanceledException from Ask or a delay, or is caught by the final
                    // check.
                    if (cts.IsCancellationRequested)
                    {
                        return Result(SilverActionResult.SilverActionsResults.Cancelled);
                    }
                    // A JSON round trip gives a fresh step object, so the local variable added
                    // next and the Message and Title set on alerts stay off the configured step
                    // and do not pile up over runs.
                    var step = JsonSerializer.Deserialize<BaseAction>(JsonSerializer.Serialize(configuredStep));
                    step.LocalVariables.Add(new ActionVariable(step, EntityVariable, data, ActionVariableTypes.BusinessEntityData));
                    var stepResult = await RunStep(userAction, step, data, stateId, cts);
                    // A non-null result from a step ends the run with that result.
                    if (stepResult != null)
                    {
                        return stepResult;
                    }
                }
                return Result(cts.IsCancellationRequested ? SilverActionResult.SilverActionsResults.Cancelled : SilverActionResult.SilverActionsResults.Success);
            }
            catch (OperationCanceledException)
            {
                // A cancel while any step waits lands here.
                return Result(SilverActionResult.SilverActionsResults.Cancelled);
            }
            catch (Exception e)
            {
                // Any other failure, such as an unknown property or a failed conversion, is shown
                // to the user and returned as Failed with the message.
                userService.SetNotification(new Notification { Title = userAction.Name, Message = e.Message, TypeOfNotification = INotification.NotificationType.Error });
                return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.Failed, ResultObject = e.Message };
            }
            finally
            {
                OnLoading?.Invoke(false, userAction.Name, stateId, cts);
                // This runs on every outcome. After a CancelAction the handler is already gone, so
                // Complete does nothing here and only the scope is removed.
                if (actionHandler != null)
                {
                    actionQueueService.Complete(actionHandler);
                    ActionHandlerScopeRegistry.Unregister(actionHandler);
                }
            }
        }

        /// <summary>
        /// Runs the SetProperty steps of the entity's event actions of that type, then stores the record unless it is being deleted.
        /// </summary>
        public async Task RunEventAction(SilverSolution solution, SilverBusinessEntity sbe, EventActionType eventType)
        {
            // Steps of all matching event actions are flattened in solution order, and only
            // SetProperty steps are kept.
            var steps = solution.EventActions
                .Where(ea => ea.EventType == eventType && string.Equals(ea.EntityName, sbe.Configuration.Name, StringComparison.OrdinalIgnoreCase))
                .SelectMany(ea => ea.Steps).OfType<SetPropertyAction>().ToList();
            if (steps.Count == 0)
            {
                return;
            }
            // One context holds the record as a local variable for every template. The steps are
            // not copied, since nothing is added to them here.
            var context = new BaseAction();
            context.LocalVariables.Add(new ActionVariable(context, EntityVariable, sbe.Data, ActionVariableTypes.BusinessEntityData));
            foreach (var step in steps)
            {
                SetProperty(sbe.Data, step.PropertyName, Evaluate(step.Value, context, sbe.Data));
            }
            // A record being deleted is not written back.
            if (eventType != EventActionType.OnDelete)
            {
                await controllerService.UpdateSbeAsync(sbe.Data);
            }
        }

        /// <summary>
        /// Runs one step; a result ends the run, null goes on to the next step.
        /// </summary>
        private async Task<SilverActionResult?> RunStep(UserAction userAction, BaseAction step, IBusinessEntity data, Guid stateId, CancellationTokenSource cts)
        {
            switch (step)
            {
                case AlertAction alert:
                    // Message and Title are stored as completed tasks holding the filled text, for
                    // the subscriber to show.
                    alert.Message = Task.FromResult(Evaluate(alert.Text, step, data));
                    alert.Title = Task.FromResult(Evaluate(alert.Caption, step, data));
                    var confirmed = await Ask(OnConfirmActionRequest, tcs => OnConfirmActionRequest(alert, tcs, cts), false, cts);
                    // Only a ConfirmAction stops the run when declined, which includes having no
                    // subscriber; a plain alert goes on whatever the answer.
                    return !confirmed && alert is ConfirmAction ? Result(SilverActionResult.SilverActionsResults.Cancel) : null;

                case InputAction input:
                    // Declined or unanswered input ends the run with Cancel, a user refusal, as
                    // distinct from Cancelled, which comes from the token.
                    if (!await Ask(OnInputActionRequest, tcs => OnInputActionRequest(userAction.ActionId, input, tcs, cts), false, cts))
                    {
                        return Result(SilverActionResult.SilverActionsResults.Cancel);
                    }
                    foreach (var field in input.Fields)
                    {
                        // A field left null is written as empty text, which SetProperty then types
                        // by the property's data type.
                        SetProperty(data, field.PropertyName, field.Value ?? "");
                    }
                    return await Store(data);

                case UpdateEntityFormAction form:
                    var controller = controllerService.GetController(userAction.TargetController);
                    // The stored record is loaded only when the current one is stored and belongs
                    // to the controller's main entity; otherwise the form gets a new record. A
                    // missing key throws, and the run fails.
                    var sbe = data.EditMode != EditModes.AddNew && data.Configuration.Name == controller.MainBusinessEntity.Data.Configuration.Name
                        ? await controllerService.GetSbeAsync(controller, data.EntityIdentifier)
                        : await controllerService.GetNewSbe(controller);
                    var request = new SilverActionRequest
                    {
                        Parameters =
                        {
                            ["SilverBusinessController"] = controller,
                            ["SilverBusinessEntity"] = sbe,
                            ["IEntityFormAction"] = form
                        }
                    };
                    // With no subscriber the form counts as Cancelled and ends the run. Of the
                    // answers, only Cancel and Cancelled end it; Success and Failed let it go on.
                    var formResult = await Ask(OnSbeFormSubmit, tcs => OnSbeFormSubmit(userAction.ActionId, request, tcs, cts), Result(SilverActionResult.SilverActionsResults.Cancelled), cts);
                    return formResult.Result is SilverActionResult.SilverActionsResults.Cancel or SilverActionResult.SilverActionsResults.Cancelled ? formResult : null;

                case DownloadFileAction download:
                    // A byte array in the named property is used as the file. Otherwise, or when
                    // no property is named, the filled Content is sent as UTF-8.
                    var bytes = (string.IsNullOrEmpty(download.PropertyName) ? null : data.Property(download.PropertyName)?.Value as byte[])
                        ?? Encoding.UTF8.GetBytes(Evaluate(download.Content ?? "", step, data));
                    var fileName = Evaluate(download.FileName, step, data);
                    // The answer is awaited but not used, so a download never ends the run.
                    await Ask(OnDownloadFile, tcs => OnDownloadFile(stateId, fileName, bytes, tcs, cts), false, cts);
                    return null;

                case SetPropertyAction setProperty:
                    SetProperty(data, setProperty.PropertyName, Evaluate(setProperty.Value, step, data));
                    // A new record is changed only in memory. A stored one is updated at once, and
                    // a failed update ends the run with its result.
                    return await Store(data);

                case DelayAction delay:
                    // The wait observes the run's token, so cancelling during a delay ends the run
                    // as Cancelled.
                    await Task.Delay(delay.Milliseconds, cts.Token);
                    return null;

                default:
                    // Step types not listed here are passed over.
                    return null;
            }
        }

        /// <summary>
        /// Raises a request and waits for its answer with the run's token; with no subscriber the answer is the declined one.
        /// </summary>
        private static async Task<T> Ask<T>(Delegate handlers, Action<TaskCompletionSource<T>> raise, T declined, CancellationTokenSource cts)
        {
            if (handlers == null)
            {
                return declined;
            }
            // Continuations run asynchronously, so a subscriber's SetResult does not run the rest
            // of the action inside the subscriber's own call.
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            raise(tcs);
            // Cancelling the run's token abandons the wait with OperationCanceledException even if
            // the request is never answered.
            return await tcs.Task.WaitAsync(cts.Token);
        }

        private async Task<SilverActionResult?> Store(IBusinessEntity data)
        {
            // New records are not stored by a step; null lets the run go on.
            if (data.EditMode == EditModes.AddNew)
            {
                return null;
            }
            var result = await controllerService.UpdateSbeAsync(data);
            return result.Result == SilverActionResult.SilverActionsResults.Success ? null : result;
        }

        private bool EvaluateCondition(string? condition, IBusinessEntity data)
        {
            if (string.IsNullOrWhiteSpace(condition))
            {
                return true;
            }
            var context = new BaseAction();
            context.LocalVariables.Add(new ActionVariable(context, EntityVariable, data, ActionVariableTypes.BusinessEntityData));
            var result = mathService.CalculateExpression(Evaluate(condition, context, data));
            // True only when the math service succeeds and returns a boxed true; a failed or
            // non-boolean result hides or disables the action. For example, a condition filled to
            // "7 > 5" counts only if the service returns Success with true.
            return result.Result == SilverActionResult.SilverActionsResults.Success && result.ResultObject is true;
        }

        /// <summary>
        /// Two passes: the step's local variables are filled first, then the record's properties.
        /// Null text counts as empty.
        /// </summary>
        private string Evaluate(string text, BaseAction step, IBusinessEntity data)
            => valueEvaluatorService.GetParameterValue(valueEvaluatorService.GetParameterValue(text ?? "", step), data);

        /// <summary>
        /// Writes evaluated text into a property: numbers and booleans computed, dates parsed, other types as text.
        /// </summary>
        private void SetProperty(IBusinessEntity data, string propertyName, string text)
        {
            // An unknown property throws KeyNotFoundException. In RunUserAction this becomes a
            // Failed result; in RunEventAction it propagates.
            var property = data.Property(propertyName)
                ?? throw new KeyNotFoundException($"{data.Configuration.Name} has no property {propertyName}.");
            switch (property.Mapping.DataType)
            {
                case "int":
                case "float":
                case "bool":
                    var computed = mathService.CalculateExpression(text);
                    // If computing fails, the raw text is stored. For an int property, text "2+3"
                    // computed to 5 stores 5, while a computed 2.5 becomes 2 because
                    // Convert.ToInt32 rounds to even.
                    property.Value = computed.Result != SilverActionResult.SilverActionsResults.Success ? text
                        : property.Mapping.DataType == "int" ? Convert.ToInt32(computed.ResultObject, CultureInfo.InvariantCulture)
                        : property.Mapping.DataType == "float" ? Convert.ToDouble(computed.ResultObject, CultureInfo.InvariantCulture)
                        : BooleanValue.IsTrue(computed.ResultObject);
                    break;
                case "date":
                case "datetime":
                    // Parsed with the invariant culture; text that does not parse is stored as it
                    // is.
                    property.Value = DateTime.TryParse(text, CultureInfo.InvariantCulture, out var date) ? date : text;
                    break;
                default:
                    property.Value = text;
                    break;
            }
        }

        private static SilverActionResult Result(SilverActionResult.SilverActionsResults result) => new() { Result = result };
    }
}
