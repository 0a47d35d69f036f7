/*
 * Drives the record view of stored sample records through its header controls and checks how the
 * form responds: the view-mode switcher, the required-only switch and the priority slider. Each
 * test renders through RenderView over an EditState and waits, within Patience, until the control
 * is drawn. It then changes the control and asserts on the form container's class or its field
 * labels. The grid-layout test checks that the two copies of each control show one shared state.
 */
using Bunit;
using Xunit;

namespace Silver.Blazor.Tests;

public class FormViewTests : SampleContext
{
    /// <summary>
    /// The slider test compares only these labels, so other fields on the form cannot affect its
    /// result.
    /// </summary>
    private static readonly string[] RaisedLabels = ["Data sheet", "Link", "Manual", "Order quantity", "SKU", "Secret"];

    [Fact]
    public void TheSwitcherButtonsSetTheFormsView()
    {
        var view = RenderView(EditState("Products", "1"));
        // The button index maps to the class the container should carry: button 0 gives Form, 1
        // gives Table and 2 gives Table Compact.
        string[] classes = ["Form", "Table", "Table Compact"];

        // In the order 1, 2, 0, each click after the first picks a different mode from the one
        // before it, and the loop finishes on the first button.
        foreach (var i in new[] { 1, 2, 0 })
        {
            // The buttons are looked up again on each pass rather than kept, because the previous
            // click rerenders the view.
            view.WaitForState(() => view.FindAll(".view-modes-container button").Count == 3, Patience);
            view.FindAll(".view-modes-container button")[i].Click();
            // For example, i = 2 expects the class string "BeViewForm-container Table Compact".
            view.WaitForAssertion(() => Assert.Equal("BeViewForm-container " + classes[i], view.Find(".BeViewForm-container").ClassName), Patience);
            Assert.Contains("active", view.FindAll(".view-modes-container button")[i].ClassList);
        }
    }

    [Fact]
    public void TheRequiredOnlySwitchLeavesTheRequiredFields()
    {
        var view = RenderView(EditState("Products", "1"));
        view.WaitForState(() => view.FindAll(".required-switch input").Count == 1, Patience);
        // Change(true) raises the checkbox's change event, which turns the switch on.
        view.Find(".required-switch input").Change(true);

        // Product 1's form then shows only the Name field.
        view.WaitForAssertion(() => Assert.Equal(["Name"], view.Find(".BeViewForm-container").Labels()), Patience);
        Assert.Equal("Required", view.Find(".required-switch .form-check-label").TextContent);
    }

    [Fact]
    public void TheGridLayoutsFilterItemsAndItsHeaderBarShowOneState()
    {
        var view = RenderView(EditState("ProductOverview", "1"));
        // ProductOverview's grid layout draws two copies of each header control, so the test waits
        // for two switches.
        view.WaitForState(() => view.FindAll(".required-switch input").Count == 2, Patience);
        // Only the second copy of each control is changed: its slider is set to 3, its second view
        // mode is picked and its required switch is turned on.
        view.FindAll(".visibility-slider-container input")[1].Input("3");
        view.FindAll(".view-modes-container")[1].QuerySelectorAll("button")[1].Click();
        view.FindAll(".required-switch input")[1].Change(true);

        // Each check runs over every copy, so the untouched first copy must show the same label,
        // active mode and slider value as the second.
        view.WaitForAssertion(() => Assert.Equal(["Required", "Required"], view.FindAll(".required-switch .form-check-label").Select(x => x.TextContent)), Patience);
        Assert.All(view.FindAll(".view-modes-container"), x => Assert.Contains("active", x.QuerySelectorAll("button")[1].ClassList));
        Assert.All(view.FindAll(".visibility-slider-container input"), x => Assert.Equal(("3", "3"), (x.GetAttribute("value"), x.GetAttribute("max"))));
    }

    [Theory]
    [InlineData(2, "Data sheet,Manual,Order quantity,SKU")]
    public void ThePrioritySliderShowsTheFieldsUpToItsLevel(int level, string shown)
    {
        var view = RenderView(EditState("Products", "1"));
        view.WaitForState(() => view.FindAll(".visibility-slider-container input").Count == 1, Patience);
        // Input sets the slider's value as text, so the level goes through ToString.
        view.Find(".visibility-slider-container input").Input(level.ToString());

        // At level 2, Link and Secret stay hidden and the other four labels are shown, sorted
        // ordinally so that the order of the form does not matter.
        view.WaitForAssertion(() => Assert.Equal(shown, string.Join(",", view.Find(".BeViewForm-container").Labels().Intersect(RaisedLabels).Order(StringComparer.Ordinal))), Patience);
    }
}
