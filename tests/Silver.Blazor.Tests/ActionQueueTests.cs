/*
 * Checks the queue of slow user actions through both the rendered record view and
 * IActionQueueService. A restock run started on Products record 1 brings up an Action Queue button
 * in the control bar, is listed in a dialog, and can be cancelled singly or all at once. It is
 * also filtered by the scope of the table that lists it. Every test shares the one queue service
 * of the test context, starts a run, waits up to Patience for it to appear, and then checks that
 * the queue empties again.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Silver.Blazor.Components.User;
using Silver.Services;
using Xunit;
using Access = Silver.Blazor.Components.User.UserActionQueueList.ActionHandlerAccessLevel;
using Results = Silver.Core.SilverActionResult.SilverActionsResults;

namespace Silver.Blazor.Tests;

public class ActionQueueTests : SampleContext
{
    private IActionQueueService Queue => Services.GetRequiredService<IActionQueueService>();
    /// <summary>
    /// Set when disposing the rendered components does not finish within a second; base disposal is
    /// then skipped so teardown does not block on the same renderer.
    /// </summary>
    private bool wedged;

    protected override void Dispose(bool disposing)
    {
        if (!wedged) base.Dispose(disposing);
    }

    [Fact]
    public void QueueListShowsTheRecordsRunAndCancelsOne()
    {
        var view = RenderView(EditState("Products", "1"));
        // The button is absent while the queue is empty and shows only once the restock run has
        // entered it.
        Assert.Empty(view.FindAll(".beview-control-bar button[title='Action Queue']"));

        view.Button("Restock (slow)").Click();
        view.WaitForAssertion(() => view.Find(".beview-control-bar button[title='Action Queue']").Click(), Patience);
        var cells = view.FindAll(".sf-dialog tbody tr td").Select(td => td.TextContent).ToList();
        // Cell 2 is left unchecked; the other cells give the action, the user demo, the controller
        // and the record's display text.
        Assert.Equal(["Restock", "demo", "Products", "Claw hammer"], cells.Where((_, i) => i is 0 or 1 or 3 or 4));
        // The parent of the times icon is the row's cancel button, whose confirmation is answered
        // by Accept.
        view.Find(".sf-dialog tbody .fa-times").ParentElement.Click();
        view.Button("Accept").Click();

        view.WaitForAssertion(() => Assert.Empty(Queue.InQueueActions), Patience);
        view.WaitForAssertion(() => Assert.Empty(view.FindAll(".beview-control-bar button[title='Action Queue']")), Patience);
    }

    [Fact]
    public void CancelAllEmptiesTheQueue()
    {
        var view = RenderView(EditState("Products", "1"));
        view.Button("Restock (slow)").Click();
        // A second restock on the same record is started through the edit state rather than the
        // view, so the dialog lists two rows and the confirmation counts 2.
        _ = EditState("Products", "1").ClickUserActionButton(Solution.UserActions.Single(a => a.ActionId == "product-restock"));

        view.WaitForAssertion(() => view.Find(".beview-control-bar button[title='Action Queue']").Click(), Patience);
        view.WaitForAssertion(() => Assert.Equal(2, view.FindAll(".sf-dialog tbody tr").Count), Patience);
        view.Button("Cancel all").Click();
        view.WaitForAssertion(() => Assert.Equal("Do you want to cancel 2 actions ?", view.Find(".sf-dialog .modal-body").TextContent), Patience);
        view.Button("Accept").Click();

        view.WaitForAssertion(() => Assert.Empty(Queue.InQueueActions), Patience);
    }

    /// <summary>
    /// Record-level tables list the run only for its own key (1 yes, 2 no); list-level tables
    /// ignore the key but require the Products controller, so ProductOverview lists nothing.
    /// </summary>
    [Theory]
    [InlineData("1", Access.BusinessEntity, null, true)]
    [InlineData("2", Access.BusinessEntity, null, false)]
    [InlineData("2", Access.BusinessEntityList, "Products", true)]
    [InlineData("1", Access.BusinessEntityList, "ProductOverview", false)]
    public void TableListsOnlyTheRunsOfItsScope(string key, Access access, string? controller, bool listed)
    {
        var view = RenderView(EditState("Products", "1"));
        view.Button("Restock (slow)").Click();
        view.WaitForAssertion(() => Assert.NotEmpty(Queue.InQueueActions), Patience);

        var table = Render<UserActionQueueTable>(p => p.Add(x => x.AccessType, access).Add(x => x.ControllerName, controller)
            .AddCascadingValue("SbeEditState", EditState("Products", key)));

        Assert.Equal(listed, table.FindAll("tbody tr").Count == 1);
    }

    [Fact]
    public async Task QueuedRunEntersKeyedByUserInItsScopeAndCancelStopsItBeforeTheNextStep()
    {
        var actions = Services.GetRequiredService<IActionService>();
        var events = new List<string>();
        Queue.OnActionHandlerStarted += h => events.Add("started " + h.UserAction.ActionId);
        Queue.OnActionHandlerCompleted += h => events.Add("completed " + h.UserAction.ActionId);
        var data = EditState("Products", "1").Sbe.Data;
        var restock = Solution.UserActions.Single(a => a.ActionId == "product-restock");
        var solutionId = Solution.Configuration.ID.ToString();
        // Run straight through IActionService, outside the scope registry, so no started or
        // completed event is raised and the events list stays empty.
        await actions.RunUserAction(Solution, Solution.UserActions.Single(a => a.ActionId == "product-export"), data, Guid.Empty);
        Assert.Empty(events);

        Task<Silver.Core.SilverActionResult>? run = null;
        // The callback only starts the run and returns, leaving it in progress while the queue is
        // inspected.
        await ActionHandlerScopeRegistry.RunUserAction(Queue, restock, data, solutionId, "Products", "Product", () =>
        {
            run = actions.RunUserAction(Solution, restock, data, Guid.Empty);
            return Task.CompletedTask;
        });
        // InQueueActions is keyed by user name; the run here belongs to demo.
        var handler = Assert.Single(Queue.InQueueActions["demo"]);
        Assert.Same(restock, handler.UserAction);
        Assert.Equal(["started product-restock"], events);
        // Active runs are matched by user, action id and record key, so key 2 or another action
        // finds nothing.
        Assert.Same(handler, Assert.Single(await Queue.GetUsersActiveActions(handler.User, "product-restock", "1")));
        Assert.Empty(await Queue.GetUsersActiveActions(handler.User, "product-restock", "2"));
        Assert.Empty(await Queue.GetUsersActiveActions(handler.User, "product-greet", "1"));
        Assert.True(ActionHandlerScopeRegistry.IsInScope(handler, solutionId, "Products", "Product"));
        Assert.False(ActionHandlerScopeRegistry.IsInScope(handler, solutionId, "ProductOverview", "Product"));

        await Queue.CancelAction(handler);

        // Cancelling stops the run before its next step: the result is Cancelled and Quantity
        // stays 3. The completed event still fires, and the handler leaves both the queue and the
        // scope.
        Assert.Equal(Results.Cancelled, (await run!).Result);
        Assert.Equal(3, Controllers.Stored("Products", "1").Property("Quantity")!.Value);
        Assert.Equal(["started product-restock", "completed product-restock"], events);
        Assert.Empty(Queue.InQueueActions);
        Assert.False(ActionHandlerScopeRegistry.IsInScope(handler, solutionId, "Products", "Product"));
    }

    [Fact]
    public async Task LeavingTheRecordCancelsItsSingleUserRun()
    {
        var view = RenderView(EditState("Products", "1"));
        view.Button("Restock (slow)").Click();
        view.WaitForAssertion(() => Assert.NotEmpty(Queue.InQueueActions), Patience);

        var dispose = Task.Run(DisposeComponentsAsync);

        // DisposeComponentsAsync runs on the thread pool, and the one-second delay winning the
        // race marks the renderer as wedged.
        wedged = dispose != await Task.WhenAny(dispose, Task.Delay(1000));
        Assert.False(wedged, "disposing the button blocked its renderer");
        // Polls up to 50 times at 20 ms, about one second, for the cancellation to empty the
        // queue.
        for (var i = 0; i < 50 && Queue.InQueueActions.Count > 0; i++) await Task.Delay(20);
        Assert.Empty(Queue.InQueueActions);
    }
}
