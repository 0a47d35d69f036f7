/*
 * Exercises save, delete and cancel of Products records through the rendered view and its
 * confirmation dialogs. Each test clicks buttons under .action-buttons and answers in
 * .sf-dialog-footer. It then compares the records kept by Controllers with the edit state's
 * in-memory data. The OnComplete callback collects each completion value in completions, so their
 * count shows whether the view finished an operation. Status and ChangeCount reveal which event
 * action a save or delete ran.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Silver.BusinessEntities;
using Silver.Blazor.ExtendedServices;
using Xunit;

namespace Silver.Blazor.Tests;

public class EditSaveDeleteTests : SampleContext
{
    private readonly List<string?> completions = new();

    /// <summary>
    /// Each value the view passes on completion is appended, so a save is expected to add the
    /// single string "saved".
    /// </summary>
    private EventCallback<string> OnComplete => EventCallback.Factory.Create<string>(this, completions.Add);

    /// <summary>
    /// Assumes the property exists; the null-forgiving operator only silences the warning.
    /// </summary>
    private static string Text(IBusinessEntity record, string property) => record.Property(property)!.ValueToString;

    private SbeEditState NewProductState()
    {
        var bc = Controllers.GetController("Products");
        // Blocks on GetNewSbe for a new, unsaved product and opens it already in edit mode, so no
        // Edit click is needed.
        return new SbeEditState(Solution, bc, Controllers.GetNewSbe(bc).Result, null, Services) { EditMode = true };
    }

    /// <summary>
    /// Record 1 is confirmed with Update and ends Changed with ChangeCount 1. A new record is
    /// confirmed with Add and ends Created with ChangeCount empty.
    /// </summary>
    [Theory]
    [InlineData("1", "Update", "Changed", "1")]
    [InlineData(null, "Add", "Created", "")]
    public void SaveConfirmsStoresTheRecordRunsItsEventActionAndLeavesEditMode(string? key, string answer, string status, string changes)
    {
        var state = key == null ? NewProductState() : EditState("Products", key);
        var view = RenderView(state, OnComplete);
        if (key != null) view.Button("Edit", ".action-buttons").Click();
        view.Enter("Name", "Bow saw");
        view.Button("Save", ".action-buttons").Click();
        view.Button(answer, ".sf-dialog-footer").Click();

        view.WaitForAssertion(() => Assert.Equal("saved", Assert.Single(completions)), Patience);
        // The key is read from the state after the save, which is how a new record's assigned key
        // is found.
        var stored = Controllers.Stored("Products", state.Sbe.Data.EntityIdentifier);
        Assert.Equal(["Bow saw", status, changes], new[] { "Name", "Status", "ChangeCount" }.Select(x => Text(stored, x)));
        Assert.False(state.EditMode);
        // Leaving edit mode re-renders the form without inputs.
        Assert.Empty(view.Find(".BeViewForm-container").QuerySelectorAll("input"));
    }

    [Fact]
    public void AnEmptyRequiredFieldStopsTheSaveWithItsMessage()
    {
        var view = RenderView(EditState("Products", "1"));
        view.Button("Edit", ".action-buttons").Click();
        view.Enter("Name", "");
        view.Button("Save", ".action-buttons").Click();

        view.WaitForAssertion(() => Assert.Equal("Name is Required!", view.Field("Name").QuerySelector(".invalid-feedback")?.TextContent), Patience);
        // Validation stops the save before any confirmation dialog opens, and the stored name
        // stays unchanged.
        Assert.Empty(view.FindAll(".sf-dialog-footer"));
        Assert.Equal("Claw hammer", Text(Controllers.Stored("Products")[0], "Name"));
    }

    /// <summary>
    /// Delete leaves only key 1 stored and marks the in-memory record Deleted. Cancel keeps both
    /// records Created. A completion is raised either way.
    /// </summary>
    [Theory]
    [InlineData("Delete", "1", "Deleted")]
    [InlineData("Cancel", "1,2", "Created")]
    public void DeleteAsksForConfirmationThenRemovesTheRecordAndRunsOnDelete(string answer, string keys, string status)
    {
        var state = EditState("Products", "2");
        var view = RenderView(state, OnComplete);
        view.Button("Delete", ".action-buttons").Click();
        view.Button(answer, ".sf-dialog-footer").Click();

        view.WaitForAssertion(() => Assert.Single(completions), Patience);
        Assert.Equal(keys, string.Join(",", Controllers.Stored("Products").Select(x => x.EntityIdentifier)));
        Assert.Equal(status, Text(state.Sbe.Data, "Status"));
        Assert.Empty(view.FindAll(".sf-dialog-footer"));
    }

    [Fact]
    public async Task ADeleteTheStoreRefusesKeepsTheRecordWithItsErrorAndRunsNoDeleteAction()
    {
        var state = EditState("Products", "2");
        var view = RenderView(state, OnComplete);
        // Record 2 is removed from the store behind the view's back, so the confirmed delete fails
        // with an error naming key 2. No completion is raised and Status stays Created.
        await Controllers.DeleteSbeAsync(Controllers.Stored("Products", "2"));
        view.Button("Delete", ".action-buttons").Click();
        view.Button("Delete", ".sf-dialog-footer").Click();

        view.WaitForAssertion(() => Assert.Contains("key 2", view.Find(".errors-component").TextContent), Patience);
        Assert.Empty(completions);
        Assert.Equal("Created", Text(state.Sbe.Data, "Status"));
    }

    /// <summary>
    /// After a cancelled delete, Edit followed by Cancel completes without asking, so two
    /// completions arrive and no dialog remains.
    /// </summary>
    [Fact]
    public void ACancelledDeleteLeavesNoChangeForCancelToAskAbout()
    {
        var view = RenderView(EditState("Products", "2"), OnComplete);
        view.Button("Delete", ".action-buttons").Click();
        view.Button("Cancel", ".sf-dialog-footer").Click();
        view.Button("Edit", ".action-buttons").Click();
        view.Button("Cancel", ".action-buttons").Click();

        view.WaitForAssertion(() => Assert.Equal(2, completions.Count), Patience);
        Assert.Empty(view.FindAll(".sf-dialog-footer"));
    }

    [Fact]
    public void TheExampleLeavesADeletedRecordForTheListWithoutLoggingAnError()
    {
        var page = Render<Example.Components.Pages.Record>(p => p.Add(x => x.Controller, "Products").Add(x => x.Key, "2"));
        page.Button("Delete", ".action-buttons").Click();
        page.Button("Delete", ".sf-dialog-footer").Click();

        // The example page navigates to the site root after deleting, and no log entry reaches
        // Error level.
        page.WaitForAssertion(() => Assert.Equal("http://localhost/", Services.GetRequiredService<NavigationManager>().Uri), Patience);
        Assert.DoesNotContain(Services.GetFakeLogCollector().GetSnapshot(), x => x.Level >= LogLevel.Error);
    }

    /// <summary>
    /// Discard clears the in-memory Note, while Cancel keeps "Unsaved"; the stored Note stays empty
    /// in both cases.
    /// </summary>
    [Theory]
    [InlineData("Discard", "")]
    [InlineData("Cancel", "Unsaved")]
    public void CancelWithUnsavedEditsAsksToDiscardThemAndWritesNothing(string answer, string note)
    {
        var state = EditState("Products", "1");
        var view = RenderView(state, OnComplete);
        view.Button("Edit", ".action-buttons").Click();
        view.Enter("Note", "Unsaved");
        view.Button("Cancel", ".action-buttons").Click();
        view.Button(answer, ".sf-dialog-footer").Click();

        view.WaitForAssertion(() => Assert.Single(completions), Patience);
        Assert.Equal(note, Text(state.Sbe.Data, "Note"));
        Assert.Equal("", Text(Controllers.Stored("Products")[0], "Note"));
    }

    /// <summary>
    /// Save and copy prefills the new record with the saved name and note, while Save and new
    /// leaves both empty. Either way record 1 is stored with Note Kept first.
    /// </summary>
    [Theory]
    [InlineData("Save and copy", "Claw hammer", "Kept")]
    [InlineData("Save and new", "", "")]
    public void SaveAndCopyOrNewStoresTheRecordAndOpensANewOneInEditMode(string button, string name, string note)
    {
        var state = EditState("Products", "1");
        var view = RenderView(state);
        view.Button("Edit", ".action-buttons").Click();
        view.Enter("Note", "Kept");
        view.Button(button, ".action-buttons").Click();

        // The new record is in AddNew mode with no key until it is saved.
        view.WaitForAssertion(() => Assert.Equal(EditModes.AddNew, state.Sbe.Data.EditMode), Patience);
        Assert.True(state.EditMode);
        Assert.Null(state.Sbe.Data.KeyProperty.Value);
        Assert.Equal([name, note], new[] { "Name", "Note" }.Select(x => view.Field(x).QuerySelector("input")!.GetAttribute("value") ?? ""));
        Assert.Equal("Kept", Text(Controllers.Stored("Products")[0], "Note"));

        view.Enter("Name", "Second");
        view.Button("Save", ".action-buttons").Click();
        view.Button("Add", ".sf-dialog-footer").Click();
        // Saving the opened record makes it the third stored product, carrying the copied or empty
        // note.
        view.WaitForAssertion(() => Assert.Equal(3, Controllers.Stored("Products").Count), Patience);
        Assert.Equal(note, Text(Controllers.Stored("Products")[2], "Note"));
    }

    /// <summary>
    /// 4.5 × 5 gives 22.5. 500 × 1000 would give 500000, yet 100000.0 is expected as the Total's
    /// limit. Comparing against a double shows the value is written as the target's type.
    /// </summary>
    [Theory]
    [InlineData("4.5", "5", 22.5)]
    [InlineData("500", "1000", 100000.0)]
    public void ChangingQuantityWritesTheTotalByTheTargetsTypeWithinItsMaxValue(string price, string quantity, double total)
    {
        var state = EditState("Products", "1");
        var view = RenderView(state);
        view.Button("Edit", ".action-buttons").Click();
        view.Enter("Unit price", price);
        view.Enter("Quantity", quantity);

        view.WaitForAssertion(() => Assert.Equal(total, state.Sbe.Data.Property("Total")!.Value), Patience);
    }

    /// <summary>
    /// The triggers must follow the record that Save and new swaps in: price 2 × quantity 4 gives
    /// Total 8.0.
    /// </summary>
    [Fact]
    public void EventTriggersWorkOnTheRecordThatSaveAndNewOpens()
    {
        var state = EditState("Products", "1");
        var view = RenderView(state);
        view.Button("Edit", ".action-buttons").Click();
        view.Button("Save and new", ".action-buttons").Click();
        view.WaitForAssertion(() => Assert.Equal(EditModes.AddNew, state.Sbe.Data.EditMode), Patience);
        view.Enter("Unit price", "2");
        view.Enter("Quantity", "4");

        view.WaitForAssertion(() => Assert.Equal(8.0, state.Sbe.Data.Property("Total")!.Value), Patience);
    }
}
