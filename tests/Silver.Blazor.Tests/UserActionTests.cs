/*
 * Runs product user actions through the rendered record view, and directly through
 * `IActionService`, to check conditions, dialog steps, downloads, queued runs and how runs end.
 * `RenderProduct` hooks the state's `OnUserActionClick` so that every finished action's id lands
 * in `done`, which tests poll to know a run has ended. Results are judged on the stored record
 * from `Controllers.Stored`, on the action queue, and on user notifications. Tests that answer
 * dialogs click buttons in the rendered markup, while the service-level tests answer requests
 * through event handlers or leave them unanswered.
 */
using Bunit;
using Bunit.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Silver.Core;
using Silver.Models.Actions;
using Silver.Services;
using Xunit;
using Results = Silver.Core.SilverActionResult.SilverActionsResults;

namespace Silver.Blazor.Tests;

public class UserActionTests : SampleContext
{
    /// <summary>
    /// Collects the ActionId of each run the view reports as ended; tests assert it is empty,
    /// single or a specific list.
    /// </summary>
    private readonly List<string> done = new();

    /// <summary>
    /// Key "1" is the Claw hammer record used by most tests; the handler must be attached before
    /// rendering so that no completion is missed.
    /// </summary>
    private IRenderedComponent<ContainerFragment> RenderProduct(string key = "1")
    {
        var state = EditState("Products", key);
        state.OnUserActionClick += ua => done.Add(ua.ActionId);
        return RenderView(state);
    }

    /// <summary>
    /// Record 1 meets both conditions, so Restock is enabled and Discount shown; record 2 fails
    /// them, giving a disabled Restock and no Discount.
    /// </summary>
    [Theory]
    [InlineData("1", true)]
    [InlineData("2", false)]
    public void ConditionsShowDiscountAndEnableRestockByTheRecord(string key, bool allowed)
    {
        var view = RenderProduct(key);

        Assert.Equal(!allowed, view.Button("Restock (slow)").HasAttribute("disabled"));
        Assert.Equal(allowed, view.FindAll(".action-button-wrapper span").Any(s => s.TextContent == "Discount 10%"));
    }

    [Fact]
    public void ConditionsAreCheckedAgainWhenTheRecordChanges()
    {
        var view = RenderProduct("2");
        view.WaitForAssertion(() => Assert.True(view.Button("Restock (slow)").HasAttribute("disabled")), Patience);

        // Saving needs a second Update confirmation; after Quantity 5 is stored, record 2 passes
        // the Restock condition, which proves conditions are evaluated again.
        view.Button("Edit").Click();
        view.Enter("Quantity", "5");
        view.Button("Save").Click();
        view.Button("Update").Click();

        view.WaitForAssertion(() => Assert.False(view.Button("Restock (slow)").HasAttribute("disabled")), Patience);
    }

    [Fact]
    public void AlertShowsTheEvaluatedTextAndOkEndsTheRun()
    {
        var view = RenderProduct();

        view.Button("Greet").Click();
        view.WaitForAssertion(() => Assert.Equal("Hello from Claw hammer", view.Find(".sf-dialog .modal-body").TextContent), Patience);
        Assert.Equal("Greeting", view.Find(".sf-dialog .modal-title").TextContent);
        view.Button("OK").Click();

        // The run counts as ended only after OK, and the dialog must be gone as well.
        view.WaitForAssertion(() => Assert.Equal(["product-greet"], done), Patience);
        Assert.Empty(view.FindAll(".sf-dialog"));
    }

    /// <summary>
    /// Keep leaves the price at 4.5; Apply lowers it by 10%, so 4.5 × 0.9 = 4.05, compared to 6
    /// decimals to absorb double rounding.
    /// </summary>
    [Theory]
    [InlineData("Keep", 4.5)]
    [InlineData("Apply", 4.05)]
    public void ConfirmDeclinedEndsTheRunAndAcceptedAppliesTheDiscount(string answer, double price)
    {
        var view = RenderProduct();

        view.Button("Discount 10%").Click();
        view.WaitForAssertion(() => Assert.Equal("Lower the price of Claw hammer by 10%?", view.Find(".sf-dialog .modal-body").TextContent), Patience);
        view.Button(answer).Click();

        // Either answer ends the run, so exactly one id is recorded.
        view.WaitForAssertion(() => Assert.Single(done), Patience);
        Assert.Equal(price, (double)Controllers.Stored("Products", "1").Property("UnitPrice")!.Value!, 6);
    }

    [Fact]
    public void InputFormWritesTheNote()
    {
        var view = RenderProduct();

        view.Button("Write note").Click();
        view.WaitForAssertion(() => view.Find(".input-action-field input").Input("Handle with care"), Patience);
        view.Button("OK").Click();

        view.WaitForAssertion(() => Assert.Single(done), Patience);
        Assert.Equal("Handle with care", Controllers.Stored("Products", "1").Property("Note")!.Value);
    }

    /// <summary>
    /// Saving adds "Hand saw" beside the existing "Claw hammer" quote (2 stored) and completes with
    /// Success; cancelling keeps 1 quote and completes with Cancel.
    /// </summary>
    [Theory]
    [InlineData(true, Results.Success, 2)]
    [InlineData(false, Results.Cancel, 1)]
    public void FormSubmitPopupInsertsTheQuoteOrCancels(bool save, Results result, int quotes)
    {
        var state = EditState("Products", "1");
        Task<SilverActionResult>? answer = null;
        // The form submit hands over a TaskCompletionSource; its task is what the action run
        // awaits for the popup's outcome.
        state.OnSbeFormSubmit += (_, _, tcs, _) => answer = tcs.Task;
        var view = RenderView(state);

        view.Button("New quote").Click();
        view.WaitForAssertion(() => Assert.Equal("Quote", view.Find(".sf-dialog .control-title h3").TextContent), Patience);
        view.FindAll(".sf-dialog input.form-control")[0].Change("Hand saw");
        if (save)
        {
            view.Button("Save").Click();
            view.Button("Add").Click();
        }
        else
        {
            view.Button("Cancel").Click();
            view.Button("Discard").Click();
        }

        // Until that task completes the comparison sees null and keeps polling; only then is its
        // Result compared.
        view.WaitForAssertion(() => Assert.Equal<Results?>(result, answer is { IsCompleted: true } done ? done.Result.Result : null), Patience);
        // Slicing the expected names to the first `quotes` entries gives one list for both cases.
        Assert.Equal(new[] { "Claw hammer", "Hand saw" }[..quotes], Controllers.Stored("Quotes").Select(q => q.DisplayText));
        Assert.Empty(view.FindAll(".sf-dialog"));
    }

    [Fact]
    public void DownloadSendsTheFileNameAndBytesToJs()
    {
        // Accepts any arguments and records each invocation, so the call's name and bytes can be
        // inspected afterwards.
        var js = JSInterop.SetupVoid("silverBlazor.downloadFileFromByteArray", _ => true);
        var view = RenderProduct();

        view.Button("Export").Click();

        view.WaitForAssertion(() => js.VerifyInvoke("silverBlazor.downloadFileFromByteArray"), Patience);
        var call = js.Invocations.Single();
        Assert.Equal("Claw hammer.txt", call.Arguments[0]);
        // The second argument is the file's raw bytes, decoded as UTF-8, with one line per field.
        Assert.Equal("Product: Claw hammer\nQuantity: 3\nUnit price: 4.5", System.Text.Encoding.UTF8.GetString((byte[])call.Arguments[1]));
    }

    [Fact]
    public void QueuedRunShowsTheSpinnerUntilTheCancelCrossEndsIt()
    {
        var queue = Services.GetRequiredService<IActionQueueService>();
        var view = RenderProduct();

        view.Button("Restock (slow)").Click();
        view.WaitForAssertion(() => view.Find(".action-button-wrapper .spinner-border"), Patience);
        // While it runs, the slow restock sits as a single entry under the "demo" key of the
        // queue.
        Assert.Single(queue.InQueueActions["demo"]);
        // The red cross icon sits inside the clickable element, so its parent receives the click.
        view.Find(".action-button-wrapper .fa-times.text-danger").ParentElement.Click();

        view.WaitForAssertion(() => Assert.Empty(view.FindAll(".action-button-wrapper .spinner-border")), Patience);
        Assert.Equal(["product-restock"], done);
        Assert.Empty(queue.InQueueActions);
        // Cancelling before the restock step applied leaves Quantity at its original 3, and the
        // queue is emptied.
        Assert.Equal(3, Controllers.Stored("Products", "1").Property("Quantity")!.Value);
    }

    /// <summary>
    /// The steps write "before" to Note, ask a confirm, then write "after" to `last`. Declining
    /// stops after the first write (Cancel). Accepting with Note writes "after" (Success).
    /// Accepting with the Missing property fails (Failed), keeps "before" and raises an error
    /// notification.
    /// </summary>
    [Theory]
    [InlineData(false, "Note", Results.Cancel, "before")]
    [InlineData(true, "Note", Results.Success, "after")]
    [InlineData(true, "Missing", Results.Failed, "before")]
    public async Task StepsRunInOrderUntilADeclinedConfirmOrAFailureEndsTheQueuedRun(bool accept, string last, Results result, string note)
    {
        var actions = Services.GetRequiredService<IActionService>();
        // The confirm is answered at once with the theory's value, so no dialog is needed.
        actions.OnConfirmActionRequest += (_, tcs, _) => tcs.SetResult(accept);
        var action = new UserAction
        {
            ActionId = "t", Name = "t", EntityName = "Product", ActionRunType = ActionRunType.SingleUser,
            Steps = [new SetPropertyAction { PropertyName = "Note", Value = "before" }, new ConfirmAction { Text = "Go on?" },
                new SetPropertyAction { PropertyName = last, Value = "after" }],
        };

        Assert.Equal(result, (await actions.RunUserAction(Solution, action, EditState("Products", "1").Sbe.Data, Guid.Empty)).Result);
        Assert.Equal(note, Controllers.Stored("Products", "1").Property("Note")!.Value);
        Assert.Empty(Services.GetRequiredService<IActionQueueService>().InQueueActions);
        // An error notification must appear exactly when the run failed, and at no other time.
        Assert.Equal(result == Results.Failed, Services.GetRequiredService<IUserService>().Notifications.Any(n => n.TypeOfNotification == INotification.NotificationType.Error));
    }

    [Theory]
    [InlineData("product-discount", Results.Cancel)]
    [InlineData("product-note", Results.Cancel)]
    [InlineData("product-quote", Results.Cancelled)]
    public async Task ARequestNobodyAnswersEndsTheRun(string actionId, Results result)
    {
        var actions = Services.GetRequiredService<IActionService>();

        // No handler answers the confirm, input or form request these actions raise, so the run
        // must end by itself.
        var run = actions.RunUserAction(Solution, Solution.UserActions.Single(a => a.ActionId == actionId), EditState("Products", "1").Sbe.Data, Guid.Empty);

        // WhenAny returns the run itself only if it finishes within one second; otherwise the
        // delay task wins and the assertion fails.
        Assert.Same(run, await Task.WhenAny(run, Task.Delay(1000)));
        Assert.Equal(result, (await run).Result);
        // Whichever action was unanswered, UnitPrice keeps its original 4.5.
        Assert.Equal(4.5, Controllers.Stored("Products", "1").Property("UnitPrice")!.Value);
    }
}
