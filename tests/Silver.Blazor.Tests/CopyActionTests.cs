/*
 * Drives the Make quote action from Products record 1. It opens a Quote dialog prefilled from the
 * product: Product read-only, Price required at 4.5, Note optional. The dialog refuses to save
 * while Price is empty, and after a valid Save and the Add answer it closes, leaving the 4.2 quote
 * stored after the 4.5 one.
 */
using Bunit;
using Xunit;

namespace Silver.Blazor.Tests;

public class CopyActionTests : SampleContext
{
    [Fact]
    public void MakeQuoteEditsTheTransformedQuoteInADialogAndSavingInsertsIt()
    {
        var view = RenderView(EditState("Products", "1"));

        view.Button("Make quote").Click();
        view.WaitForAssertion(() => Assert.Equal("Quote", view.Find(".sf-dialog .control-title h3").TextContent), Patience);
        var fields = view.FindAll(".sf-dialog .sbep-container").ToDictionary(f => f.QuerySelector(".label-inner .label").TextContent.Trim());
        Assert.Equal(["Product", "Price", "Note"], fields.Keys);
        // A read-only field renders its value as text, with no input.
        Assert.Null(fields["Product"].QuerySelector("input"));
        Assert.Equal("Claw hammer", fields["Product"].QuerySelector(".value").TextContent.Trim());
        Assert.Equal("4.5", fields["Price"].QuerySelector("input").GetAttribute("value"));
        Assert.NotNull(fields["Price"].QuerySelector("span.required"));
        Assert.Null(fields["Note"].QuerySelector("span.required"));

        fields["Price"].QuerySelector("input").Change("");
        view.Button("Save").Click();
        view.WaitForAssertion(() => Assert.Equal("Price is Required!", view.Find(".sf-dialog .invalid-feedback").TextContent), Patience);
        // A failed validation stops before the confirmation, so no Add answer is offered.
        Assert.DoesNotContain(view.FindAll("button"), b => b.TextContent == "Add");
        view.Find(".sf-dialog input[type=number]").Change("4.2");
        view.Button("Save").Click();
        // Save raises the confirmation, and Add answers it to insert the new quote.
        view.Button("Add").Click();

        view.WaitForAssertion(() => Assert.Empty(view.FindAll(".sf-dialog")), Patience);
        Assert.Equal(["Claw hammer 4.5", "Claw hammer 4.2"], Controllers.Stored("Quotes").Select(q => $"{q.DisplayText} {q.Property("Price")!.Value}"));
    }
}
