/*
 * Checks how a product record is shown in the default layout: the title bar, the action buttons,
 * alphabetically ordered groups, field order, required marks and per-type viewers. It also checks
 * that raising the visibility slider reveals further fields, that navigation links appear only
 * where a property has one, and that the controller title links to the example list of that
 * controller's records. Each test renders through the shared sample context and waits with
 * `Patience` wherever the markup settles asynchronously.
 */
using Bunit;
using Xunit;

namespace Silver.Blazor.Tests;

public class ShowRecordTests : SampleContext
{
    [Fact]
    public void DefaultLayoutShowsTheRecordGroupedOrderedAndThroughItsViewers()
    {
        // Pushing Name's ordinal to 9 moves it after the other General fields, so the General
        // label check below expects Name last.
        Solution.BusinessEntities.Single(x => x.Name == "Product").Data.Properties.Single(x => x.PropertyName == "Name").OrdinalPosition = 9;
        var view = RenderView(EditState("Products", "1"));

        // The first render may not yet hold the record, so the title is polled until the entity
        // name and record text appear.
        view.WaitForAssertion(() => Assert.Equal(["Product", "Claw hammer"], view.FindAll(".beview-control-bar h3").Select(x => x.TextContent)), Patience);
        var buttons = view.FindAll(".action-buttons button").Select(x => x.TextContent.Trim()).ToList();
        Assert.All(new[] { "Edit", "Delete", "Greet", "Make quote", "Recalculate" }, x => Assert.Contains(x, buttons));
        var headers = view.Find(".BeViewForm-container").QuerySelectorAll(".beview-form-header");
        // Groups come out alphabetically, which puts General at index 2; the next sibling of that
        // header holds its fields.
        Assert.Equal(["Availability", "Classification", "General", "Media", "Stock"], headers.Select(x => x.TextContent));
        Assert.Equal(["Description", "Active", "In stock", "Name"], headers[2].NextElementSibling!.Labels());
        Assert.Contains("required", view.Field("Name").QuerySelector(".label .label")!.ClassList);
        Assert.Equal(["Claw hammer", "Tools", "Hammers"], new[] { "Name", "Category", "Sub category" }.Select(x => view.Value(x)));
        Assert.NotNull(view.Field("Active").QuerySelector("i.fa-check.text-success"));
        Assert.NotNull(view.Field("In stock").QuerySelector("i.fa-check-square"));
        Assert.Equal("steel", view.Field("Description").QuerySelector(".markup-wrapper b")?.TextContent);
        Assert.StartsWith("data:image/png;base64,iVBOR", view.Field("Photo").QuerySelector("img.thumbnail")?.GetAttribute("src"));
        // Secret is absent at the default visibility level and only appears once the slider is
        // raised.
        Assert.DoesNotContain("Secret", view.Find(".BeViewForm-container").Labels());

        // Level 3 reveals Secret, SKU, Link and Manual, whose masked, barcode, QR and file viewers
        // are checked next.
        view.Find(".visibility-slider-container input").Input("3");
        Assert.Equal("********", view.Value("Secret"));
        Assert.Equal("HAM-001", view.Field("SKU").QuerySelector(".sf-barcode .code-text")?.TextContent);
        Assert.Equal("https://example.org/hammer", view.Field("Link").QuerySelector(".sf-qrcode .code-text")?.TextContent);
        Assert.StartsWith("manual.txt", view.Value("Manual"));
        Assert.Equal("Hammer manual", view.Field("Manual").QuerySelector(".data-preview-text")?.TextContent);
        view.Field("Manual").QuerySelector("button")!.Click();
        // The download goes through JS interop, so the first argument of the recorded call carries
        // the file name.
        view.WaitForAssertion(() => Assert.Equal("manual.txt", JSInterop.VerifyInvoke("silverBlazor.downloadFileFromByteArray").Arguments[0]), Patience);
    }

    /// <summary>
    /// At level 1 Name links to its evaluated record URL; at level 2 SKU is visible but has no
    /// link, so the href lookup yields null.
    /// </summary>
    [Theory]
    [InlineData(1, "Name", "/record/Products/1")]
    [InlineData(2, "SKU", null)]
    public void OnlyAPropertyWithANavigationUrlLinksToItsEvaluatedUrl(int level, string label, string? href)
    {
        var view = RenderView(EditState("Products", "1"));
        view.Find(".visibility-slider-container input").Input(level.ToString());

        Assert.Equal(href, view.Field(label).QuerySelector(".value a")?.GetAttribute("href"));
    }

    [Fact]
    public void TheControllerTitleLinksToTheExamplesListOfThatControllersRecords()
    {
        var view = RenderView(EditState("ProductOverview", "1"));
        var controller = view.Find("a.control-title").GetAttribute("href")!;

        // The title's href is fed straight into the Home page's Controller parameter, which must
        // then list both overview records.
        var list = Render<Example.Components.Pages.Home>(p => p.Add(x => x.Controller, controller));
        list.WaitForAssertion(() => Assert.Equal(["Product overview"], list.FindAll("h2").Select(x => x.TextContent)), Patience);
        Assert.Equal(["Claw hammer", "Garden hose"], list.FindAll("li a").Select(x => x.TextContent));
    }
}
