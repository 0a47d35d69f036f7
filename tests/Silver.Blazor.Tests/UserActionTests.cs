using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Silver.Blazor.ExtendedServices;
using Silver.Models.Actions;
using Silver.Services;
using Xunit;

using Results = Silver.Core.SilverActionResult.SilverActionsResults;

namespace Silver.Blazor.Tests;

/// <summary>Finds the rendered buttons of the user actions and of the dialogs that answer them.</summary>
internal static class ActionUi
{
    public static IElement Button(this IRenderedComponent<ContainerFragment> view, string text)
    {
        IElement button = null;
        view.WaitForAssertion(() => button = Assert.Single(view.FindAll("button"), b => b.TextContent.Trim() == text));
        return button;
    }

    public static double Stored(this IControllerService controllers, string controller, string key, string property)
        => Convert.ToDouble(controllers.GetSbeAsync(controllers.GetController(controller), key).Result.Data.Property(property).Value);
}

public class UserActionTests : SampleContext
{
    [Theory]
    [InlineData("1", true)]
    [InlineData("2", false)]
    public void ConditionsShowDiscountAndEnableRestockByTheRecord(string key, bool allowed)
    {
        var view = RenderView(EditState("Products", key));

        Assert.Equal(!allowed, view.Button("Restock (slow)").HasAttribute("disabled"));
        Assert.False(view.Button("Greet").HasAttribute("disabled"));
        Assert.Equal(allowed, view.FindAll(".action-button-wrapper span").Any(s => s.TextContent == "Discount 10%"));
    }

    [Fact]
    public void AlertShowsTheEvaluatedTextAndOkEndsTheRun()
    {
        var state = EditState("Products", "1");
        var done = new List<string>();
        state.OnUserActionClick += ua => done.Add(ua.ActionId);
        var view = RenderView(state);

        view.Button("Greet").Click();
        view.WaitForAssertion(() => Assert.Equal("Hello from Claw hammer", view.Find(".sf-dialog .modal-body").TextContent));
        Assert.Equal("Greeting", view.Find(".sf-dialog .modal-title").TextContent);
        view.Button("OK").Click();

        view.WaitForAssertion(() => Assert.Equal(["product-greet"], done));
        Assert.Empty(view.FindAll(".sf-dialog"));
    }

    [Theory]
    [InlineData("Keep", 4.5)]
    [InlineData("Apply", 4.05)]
    public void ConfirmDeclinedEndsTheRunAndAcceptedAppliesTheDiscount(string answer, double price)
    {
        var state = EditState("Products", "1");
        var done = new List<string>();
        state.OnUserActionClick += ua => done.Add(ua.ActionId);
        var view = RenderView(state);

        view.Button("Discount 10%").Click();
        view.WaitForAssertion(() => Assert.Equal("Lower the price of Claw hammer by 10%?", view.Find(".sf-dialog .modal-body").TextContent));
        view.Button(answer).Click();

        view.WaitForAssertion(() => Assert.Single(done));
        Assert.Equal(price, Controllers.Stored("Products", "1", "UnitPrice"), 6);
    }

    [Fact]
    public void InputFormWritesTheNote()
    {
        var state = EditState("Products", "1");
        var done = new List<string>();
        state.OnUserActionClick += ua => done.Add(ua.ActionId);
        var view = RenderView(state);

        view.Button("Write note").Click();
        view.WaitForAssertion(() => view.Find(".input-action-field input").Input("Handle with care"));
        view.Button("OK").Click();

        view.WaitForAssertion(() => Assert.Single(done));
        Assert.Equal("Handle with care", Controllers.GetSbeAsync(Controllers.GetController("Products"), "1").Result.Data.Property("Note").Value);
    }

    [Fact]
    public void FormSubmitInsertsTheQuoteThroughTheNestedView()
    {
        var state = EditState("Products", "1");
        Task<Silver.Core.SilverActionResult> answer = null;
        state.OnSbeFormSubmit += (_, _, tcs, _) => answer = tcs.Task;
        var view = RenderView(state);

        view.Button("New quote").Click();
        view.WaitForAssertion(() => Assert.Equal("Quote", view.Find(".sf-dialog .control-title h3").TextContent));
        view.FindAll(".sf-dialog input.form-control")[0].Change("Hand saw");
        view.Button("Save").Click();
        view.Button("Add").Click();

        view.WaitForAssertion(() => Assert.Equal(Silver.Core.SilverActionResult.SilverActionsResults.Success, answer?.Result.Result));
        var quotes = Controllers.GetSbelAsync(Controllers.GetController("Quotes"), []).Result;
        Assert.Equal(["Claw hammer", "Hand saw"], quotes.Select(q => q.Data.DisplayText));
        Assert.Empty(view.FindAll(".sf-dialog"));
    }

    [Fact]
    public void DownloadSendsTheFileNameAndBytesToJs()
    {
        var js = JSInterop.SetupVoid("silverBlazor.downloadFileFromByteArray", _ => true);
        var view = RenderView(EditState("Products", "1"));

        view.Button("Export").Click();

        view.WaitForAssertion(() => js.VerifyInvoke("silverBlazor.downloadFileFromByteArray"));
        var call = js.Invocations.Single();
        Assert.Equal("Claw hammer.txt", call.Arguments[0]);
        Assert.Equal("Product: Claw hammer\nQuantity: 3\nUnit price: 4.5", System.Text.Encoding.UTF8.GetString((byte[])call.Arguments[1]));
    }

    [Fact]
    public void QueuedRunShowsTheSpinnerUntilTheCancelCrossEndsIt()
    {
        var queue = Services.GetRequiredService<IActionQueueService>();
        var view = RenderView(EditState("Products", "1"));

        view.Button("Restock (slow)").Click();
        view.WaitForAssertion(() => Assert.NotNull(view.Find(".action-button-wrapper .spinner-border")));
        Assert.Single(queue.InQueueActions["demo"]);
        view.Find(".action-button-wrapper .fa-times.text-danger").ParentElement.Click();

        view.WaitForAssertion(() => Assert.Empty(view.FindAll(".action-button-wrapper .spinner-border")), TimeSpan.FromSeconds(2));
        Assert.Empty(queue.InQueueActions);
        Assert.Equal(3, Controllers.Stored("Products", "1", "Quantity"));
    }

    [Theory]
    [InlineData(false, Results.Cancel, "before")]
    [InlineData(true, Results.Success, "after")]
    public async Task StepsRunInOrderAndADeclinedConfirmEndsTheRun(bool accept, Results result, string note)
    {
        var actions = Services.GetRequiredService<IActionService>();
        actions.OnConfirmActionRequest += (_, tcs, _) => tcs.SetResult(accept);
        var data = EditState("Products", "1").Sbe.Data;
        var action = new UserAction
        {
            ActionId = "t", Name = "t", EntityName = "Product",
            Steps = [new SetPropertyAction { PropertyName = "Note", Value = "before" }, new ConfirmAction { Text = "Go on?" },
                new SetPropertyAction { PropertyName = "Note", Value = "after" }],
        };

        Assert.Equal(result, (await actions.RunUserAction(Solution, action, data, Guid.Empty)).Result);
        Assert.Equal(note, data.Property("Note").Value);
    }

    [Theory]
    [InlineData("product-discount", Results.Cancel)]
    [InlineData("product-note", Results.Cancel)]
    [InlineData("product-quote", Results.Cancelled)]
    public async Task ARequestNobodyAnswersEndsTheRun(string actionId, Results result)
    {
        var actions = Services.GetRequiredService<IActionService>();
        var data = EditState("Products", "1").Sbe.Data;

        var run = actions.RunUserAction(Solution, Solution.UserActions.Single(a => a.ActionId == actionId), data, Guid.Empty);

        Assert.Same(run, await Task.WhenAny(run, Task.Delay(1000)));
        Assert.Equal(result, run.Result.Result);
        Assert.Equal(4.5, Controllers.Stored("Products", "1", "UnitPrice"));
    }
}
