using System.Globalization;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Silver.BusinessEntities;
using Silver.Core;
using Silver.Models;
using Silver.Models.Actions;
using Silver.Services;
using Xunit;
using static Silver.Blazor.Tests.BeViewQueries;
using static Silver.Core.SilverActionResult.SilverActionsResults;

namespace Silver.Blazor.Tests;

public class FrameworkRuleTests : SampleContext
{
    [Theory]
    [InlineData("Name", "EQ", "Garden hose", "2")]
    [InlineData("CategoryId", "EQ", "1", "1")]
    [InlineData("ManualName", "ISNull", null, "2")]
    [InlineData("ManualName", "EQ", null, "2")]
    public async Task SearchFindsEqualOrEmptyValues(string property, string op, string? value, string keys)
    {
        var found = await Controllers.GetSbelAsync(Controllers.GetController("Products"), [new SearchFieldModel { PropertyName = property, Operator = op, Value = value }]);

        Assert.Equal(keys, string.Join(",", found.Select(x => x.Data.EntityIdentifier)));
    }

    [Fact]
    public async Task UpsertInsertsANewRecordWithAKeyAndUpdatesAStoredOne()
    {
        var bc = Controllers.GetController("Quotes");
        var sbe = await Controllers.GetNewSbe(bc);
        sbe.Data.Property("ProductName")!.Value = "Saw";
        sbe.Data.Property("Price")!.Value = 9.5;

        Assert.Equal(Success, (await Controllers.UpsertSbeAsync(sbe, false, false)).Result);
        Assert.Equal(("2", EditModes.Update), (sbe.Data.EntityIdentifier, sbe.Data.EditMode));
        sbe.Data.Property("Price")!.Value = 8.0;
        Assert.Equal(Success, (await Controllers.UpsertSbeAsync(sbe, false, false)).Result);
        var stored = await Controllers.GetSbelAsync(bc, []);
        Assert.Equal(["4.5", "8"], stored.Select(x => x.Data.Property("Price")!.ValueToString));
    }

    [Fact]
    public async Task ARefusedWriteLandsInErrorsAndAsAnErrorNotification()
    {
        var bc = Controllers.GetController("Quotes");
        var sbe = await Controllers.GetSbeAsync(bc, "1");
        sbe.Data.Property("Price")!.Value = -1.0;

        Assert.Equal(Failed, (await Controllers.UpsertSbeAsync(sbe, false, false)).Result);
        Assert.Contains("CHECK constraint failed", Assert.Single(Controllers.Errors).Message);
        Assert.Equal(INotification.NotificationType.Error, Services.GetRequiredService<IUserService>().Notifications.Single().TypeOfNotification);
        Assert.Equal(4.5, (await Controllers.GetSbeAsync(bc, "1")).Data.Property("Price")!.Value);
    }

    [Theory]
    [InlineData("Save", "Update")]
    [InlineData("Save and copy", null)]
    public void BEViewShowsTheErrorsOfARefusedSaveAndKeepsTheRecord(string button, string? answer)
    {
        var completions = new List<string?>();
        var state = EditState("Quotes", "1");
        var view = RenderView(state, EventCallback.Factory.Create<string>(this, completions.Add));
        view.ClickButton(".action-buttons", "Edit");
        view.Enter("Price", "-1");
        view.ClickButton(".action-buttons", button);
        if (answer != null) view.ClickButton(".sf-dialog-footer", answer);

        view.WaitForAssertion(() => Assert.Contains("CHECK constraint failed", view.Find(".errors-component").TextContent), Patience);
        Assert.DoesNotContain("saved", completions);
        Assert.True(state.EditMode);
        Assert.Equal((EditModes.Update, "1"), (state.Sbe.Data.EditMode, state.Sbe.Data.EntityIdentifier));
    }

    [Theory]
    [InlineData("{BusinessEntityProperty:Name}", "Claw hammer")]
    [InlineData("{Local:Entity.Quantity} pieces", "3 pieces")]
    [InlineData("worth {Return:Value}", "worth 42")]
    [InlineData("{Plain} text stays", "{Plain} text stays")]
    public async Task TemplatesTakeValuesOfTheRecordTheLocalVariableOrTheReturn(string template, string expected)
    {
        var record = (await Controllers.GetSbeAsync(Controllers.GetController("Products"), "1")).Data;
        var action = new BaseAction();
        action.LocalVariables.Add(new ActionVariable(action, "Local:Entity", record, ActionVariableTypes.BusinessEntityData));
        var evaluator = Services.GetRequiredService<IValueEvaluatorService>();

        var text = evaluator.GetParameterValue(evaluator.GetParameterValue(template, record), action);
        Assert.Equal(expected, evaluator.GetParameterValue(text, new ReturnAction { Values = new() { ["Value"] = 42 } }));
    }

    [Theory]
    [InlineData("Update", "Edit", "Delete")]
    [InlineData("Delete", "Delete", "Edit")]
    public void AWithheldRightHidesItsButton(string right, string hidden, string shown)
    {
        var rights = Solution.BusinessControllers.Single(x => x.Name == "Products").Rights;
        rights.Update = right != "Update";
        rights.Delete = right != "Delete";
        var view = RenderView(EditState("Products", "1"));

        var buttons = () => view.FindAll(".action-buttons button").Select(x => x.TextContent.Trim());
        view.WaitForAssertion(() => Assert.Contains(shown, buttons()), Patience);
        Assert.DoesNotContain(hidden, buttons());
    }

    [Theory]
    [InlineData("3 * 4.5", "13.5")]
    [InlineData("'a' = 'a'", "True")]
    [InlineData("3 *", null)]
    public void MathComputesExpressionsAndFailsWithoutThrowing(string expression, string? expected)
    {
        var result = Services.GetRequiredService<IMathService>().CalculateExpression(expression);

        Assert.Equal(expected == null ? Failed : Success, result.Result);
        if (expected != null) Assert.Equal(expected, Convert.ToString(result.ResultObject, CultureInfo.InvariantCulture));
    }
}
