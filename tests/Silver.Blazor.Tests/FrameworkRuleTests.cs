/*
 * Checks rules that the framework applies to the sample Products and Quotes data across controls:
 * search operators, a refused save, template placeholders and rights. Some tests call
 * IControllerService directly through Controllers. Others render BEView through RenderView and
 * click its buttons, then read the stored record back with Controllers.Stored to confirm what
 * reached the database.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Services;
using Xunit;

namespace Silver.Blazor.Tests;

public class FrameworkRuleTests : SampleContext
{
    /// <summary>
    /// All three cases expect only record 2, because it is named Garden hose and has no manual
    /// name. ISNull and EQ with a null value therefore both match it.
    /// </summary>
    [Theory]
    [InlineData("Name", "EQ", "Garden hose", "2")]
    [InlineData("ManualName", "ISNull", null, "2")]
    [InlineData("ManualName", "EQ", null, "2")]
    public async Task SearchFindsEqualOrEmptyValues(string property, string op, string? value, string keys)
    {
        // GetSbelAsync takes the controller and a list of search fields, and each result carries
        // its entity under Data.
        var found = await Controllers.GetSbelAsync(Controllers.GetController("Products"), [new SearchFieldModel { PropertyName = property, Operator = op, Value = value }]);

        Assert.Equal(keys, string.Join(",", found.Select(x => x.Data.EntityIdentifier)));
    }

    [Theory]
    [InlineData("Save", "Update")]
    [InlineData("Save and copy", null)]
    public void BEViewShowsTheErrorsOfARefusedSaveAndKeepsTheRecord(string button, string? answer)
    {
        // Completions reported through OnCompelete are collected here, so the test can check that
        // no "saved" completion arrived.
        var completions = new List<string?>();
        var state = EditState("Quotes", "1");
        var view = RenderView(state, EventCallback.Factory.Create<string>(this, completions.Add));
        view.Button("Edit", ".action-buttons").Click();
        // The database refuses a negative price, and the expected message names a failed CHECK
        // constraint.
        view.Enter("Price", "-1");
        view.Button(button, ".action-buttons").Click();
        // Plain Save asks for confirmation and is answered with Update, while Save and copy is
        // given no answer here.
        if (answer != null) view.Button(answer, ".sf-dialog-footer").Click();

        view.WaitForAssertion(() => Assert.Contains("CHECK constraint failed", view.Find(".errors-component").TextContent), Patience);
        Assert.DoesNotContain("saved", completions);
        // After the failure the view must still be in edit mode on the same record, with the
        // entity still marked for update under key 1.
        Assert.True(state.EditMode);
        Assert.Equal((EditModes.Update, "1"), (state.Sbe.Data.EditMode, state.Sbe.Data.EntityIdentifier));
        Assert.Equal(INotification.NotificationType.Error, Services.GetRequiredService<IUserService>().Notifications.Single().TypeOfNotification);
        // The stored price remains at 4.5, so nothing from the refused save was written.
        Assert.Equal(4.5, Controllers.Stored("Quotes", "1").Property("Price")!.Value);
    }

    [Theory]
    [InlineData("{BusinessEntityProperty:Name}", "Claw hammer")]
    [InlineData("{Local:Entity.Quantity} pieces", "3 pieces")]
    [InlineData("worth {Return:Value}", "worth 42")]
    [InlineData("{Plain} text stays", "{Plain} text stays")]
    public void TemplatesTakeValuesOfTheRecordTheLocalVariableOrTheReturn(string template, string expected)
    {
        var record = Controllers.Stored("Products", "1");
        var action = new BaseAction();
        // The local variable holds product 1 under the name Local:Entity, which the second
        // template reads as {Local:Entity.Quantity}.
        action.LocalVariables.Add(new ActionVariable(action, "Local:Entity", record, ActionVariableTypes.BusinessEntityData));
        var evaluator = Services.GetRequiredService<IValueEvaluatorService>();

        // Each template passes through all three evaluations in turn: the record's properties,
        // then the action's local variables, then the return values. A placeholder that none of
        // them matches, such as {Plain}, comes out unchanged.
        var text = evaluator.GetParameterValue(evaluator.GetParameterValue(template, record), action);
        // ReturnAction's Values supply the 42 for {Return:Value}.
        Assert.Equal(expected, evaluator.GetParameterValue(text, new ReturnAction { Values = new() { ["Value"] = 42 } }));
    }

    [Theory]
    [InlineData("Update", "Edit", "Delete")]
    [InlineData("Delete", "Delete", "Edit")]
    public void AWithheldRightHidesItsButton(string right, string hidden, string shown)
    {
        // The rights object is changed in the solution before rendering, so the view reads the
        // withheld right when it draws.
        var rights = Solution.BusinessControllers.Single(x => x.Name == "Products").Rights;
        // Only the right named by the case is withheld. For "Update", Update becomes false and
        // Delete stays true.
        rights.Update = right != "Update";
        rights.Delete = right != "Delete";
        var view = RenderView(EditState("Products", "1"));

        var buttons = () => view.FindAll(".action-buttons button").Select(x => x.TextContent.Trim());
        // Waiting for the shown button first makes sure the bar has been drawn before the hidden
        // button is checked to be absent.
        view.WaitForAssertion(() => Assert.Contains(shown, buttons()), Patience);
        Assert.DoesNotContain(hidden, buttons());
    }
}
