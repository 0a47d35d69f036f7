/*
 * Checks how the record view lays out a record: the default tabbed layout, the ProductOverview
 * grid layout and its tiles, a card view, extended methods and the image viewer. Tests render
 * either through RenderView or by rendering components directly. Tile finds grid tiles by their
 * title, and Texts reduces element lists to trimmed text for comparison. The grid tests tell
 * product 1's reviews from its orders by the second table column.
 */
using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using Silver.Blazor.Components.BusinessEntity.BeViewComponents;
using Silver.Models.Dashboard.Grid;
using Xunit;

namespace Silver.Blazor.Tests;

public class LayoutTests : SampleContext
{
    private static string[] Texts(IEnumerable<IElement> elements) => elements.Select(x => x.TextContent.Trim()).ToArray();

    /// <summary>
    /// Single throws unless exactly one tile has this title; the null-conditional skips tiles that
    /// have no title element.
    /// </summary>
    private static IElement Tile(IRenderedComponent<ContainerFragment> view, string title) =>
        view.FindAll(".grid-layout-item").Single(x => x.QuerySelector(".title")?.TextContent == title);

    [Fact]
    public void DefaultLayoutShowsTheRecordAndItsSubControllersInTabs()
    {
        var view = RenderView(EditState("Products", "1"));

        // The first tab is the record itself, followed by one tab per sub controller.
        Assert.Equal(["Products", "Reviews", "Orders"], Texts(view.FindAll(".nav-tabs .nav-link")));
        view.FindAll(".nav-tabs .nav-link")[1].Click();

        // The Reviews tab shows only a table, whose last column holds each review's text, and no
        // form.
        view.WaitForAssertion(() => Assert.Equal(["Solid and well balanced", "Good grip"], Texts(view.FindAll(".tab-pane .sub-controller-table tbody td:last-child"))));
        Assert.Empty(view.FindAll(".tab-pane .BeViewForm-container"));
    }

    [Fact]
    public void GridLayoutShowsSubControllersStackedExtendedInAnAccordionAndInTabs()
    {
        var view = RenderView(EditState("ProductOverview", "1"));
        // Reads the second column of every sub controller table in the tile, where reviews give 5
        // and 4 and orders give Ada.
        string[] Rows(string tile) => Texts(Tile(view, tile).QuerySelectorAll(".sub-controller-table tbody td:nth-child(2)"));

        view.WaitForAssertion(() =>
        {
            // Stack lists both tables, Extended lists only Reviews, and Tabs opens on its first
            // tab, Orders.
            Assert.Equal(["5", "4", "Ada"], Rows("Stack"));
            Assert.Equal(["5", "4"], Rows("Extended"));
            Assert.Equal(["Ada"], Rows("Tabs"));
        });
        Assert.Equal(["Reviews", "Orders"], Texts(Tile(view, "Stack").QuerySelectorAll(".sub-controller-title")));
        Tile(view, "Stack").QuerySelector(".sub-controller-search").Input("grip");
        // "grip" leaves only the review showing 4, and the order row Ada still shows.
        view.WaitForAssertion(() => Assert.Equal(["4", "Ada"], Rows("Stack")));

        Assert.Equal(["Reviews", "Orders"], Texts(Tile(view, "Accordion").QuerySelectorAll(".accordion-button")));
        // Accordion panels start closed, so no rows are drawn until one is opened.
        Assert.Empty(Rows("Accordion"));
        // Opening the second panel, Orders, shows its row.
        Tile(view, "Accordion").QuerySelectorAll(".accordion-button")[1].Click();
        view.WaitForAssertion(() => Assert.Equal(["Ada"], Rows("Accordion")));

        // This tile lists Orders before Reviews.
        Assert.Equal(["Orders", "Reviews"], Texts(Tile(view, "Tabs").QuerySelectorAll(".header-left .nav-link")));
        Tile(view, "Tabs").QuerySelectorAll(".nav-link")[1].Click();
        view.WaitForAssertion(() => Assert.Equal(["5", "4"], Rows("Tabs")));
    }

    [Fact]
    public void GridLayoutRendersEveryItemKind()
    {
        var state = EditState("ProductOverview", "1");
        // Selecting two user actions before rendering fills the single actions item with their
        // buttons.
        state.SbeDetailsLayout.LayoutItems.OfType<GridUserActionsItem>().Single().SelectedUserActions = ["overview-greet", "overview-export"];
        var view = RenderView(state);

        view.WaitForAssertion(() => Assert.Equal("3 pieces worth 13.5", Tile(view, "Stock value").QuerySelector(".child-content").TextContent));
        // InnerHtml is compared so that the <b> markup from the template is checked as rendered
        // HTML rather than as text.
        view.WaitForAssertion(() => Assert.Equal("Stock of <b>Claw hammer</b>: 13.5", Tile(view, "Embedded").QuerySelector(".embedded")?.InnerHtml));
        var items = view.FindAll(".grid-layout-container > .grid-layout-item");
        // The child combinator counts only the container's own items, so items nested inside tiles
        // are left out of the 17.
        Assert.Equal(17, items.Count);
        // These checks go by position, so they depend on the order of the layout's items.
        Assert.NotNull(items[0].QuerySelector(".beview-control-bar"));
        Assert.Equal("Product overview", items[1].QuerySelector("h3").TextContent);
        Assert.Equal("Claw hammer", items[2].QuerySelector("h3").TextContent);
        Assert.NotNull(items[5].QuerySelector(".required-switch input[type=checkbox]"));
        Assert.NotNull(items[6].QuerySelector(".visibility-slider-container input[type=range]"));
        Assert.Equal(3, items[7].QuerySelectorAll(".view-modes-container button").Length);
        Assert.Equal(["Edit", "Delete"], Texts(items[8].QuerySelectorAll("button")));
        Assert.Equal(["Greet", "Export"], Texts(Tile(view, "Actions").QuerySelectorAll("button")));
        // The record tile embeds the record's own tabs, and its first tab's form shows product 1's
        // category, Tools.
        var record = Tile(view, "Record of Claw hammer");
        Assert.Equal(["Product overview", "Reviews", "Orders"], Texts(record.QuerySelectorAll(".nav-link")));
        Assert.Contains("Tools", record.QuerySelector(".tab-pane .BeViewForm-container").TextContent);
        view.WaitForAssertion(() => Assert.Equal("Ada: Is the handle wooden?", Tile(view, "Comments").QuerySelector(".reply-card")?.TextContent));
    }

    [Fact]
    public void CardViewShowsTheFilledTemplateAndItsEditButtonOpensTheForm()
    {
        // Passing the card to EditState makes the view draw the card's template instead of the
        // form.
        var card = Solution.BusinessEntityCards.Single(x => x.Name == "Quote card");
        var view = RenderView(EditState("Quotes", "1", card));

        Assert.Equal("Quote for Claw hammer", view.Find(".be-card-template .quote-card h3").TextContent);
        Assert.Equal(["Edit", "Delete"], Texts(view.FindAll(".be-card-buttons button")));
        // The first card button is Edit; clicking it drops the card and shows the form, whose
        // inputs hold the product's name.
        view.FindAll(".be-card-buttons button")[0].Click();

        view.WaitForAssertion(() => Assert.Empty(view.FindAll(".be-card-template")));
        Assert.Contains("Claw hammer", view.FindAll(".BeViewForm-container input").Select(x => x.GetAttribute("value")));
    }

    [Theory]
    [InlineData("1", true)]
    [InlineData("2", false)]
    public void ExtendedMethodShowsWhenItsConditionHoldsAndNotifiesTheEditState(string key, bool shown)
    {
        var state = EditState("Products", key);
        var clicked = new List<string>();
        // The edit state reports the clicked method's name, which the handler collects.
        state.OnExtendedMethodClick += clicked.Add;
        var view = RenderView(state);

        var buttons = view.FindAll(".action-buttons button").Where(x => x.TextContent == "Recalculate").ToList();
        // Recalculate's condition holds for product 1 but not for product 2.
        Assert.Equal(shown ? 1 : 0, buttons.Count);
        // With no button, ForEach does nothing, and the list must stay empty.
        buttons.ForEach(x => x.Click());
        view.WaitForAssertion(() => Assert.Equal(shown ? ["Recalculate"] : [], clicked));
    }

    [Fact]
    public void TheExampleShowsWhichMethodWasAskedForWhichRecord()
    {
        // Renders the example's Record page itself, rather than RenderView, so that the host's
        // handling of the method request is included.
        var page = Render<Example.Components.Pages.Record>(p => p.Add(x => x.Controller, "Products").Add(x => x.Key, "1"));
        page.Button("Recalculate", ".action-buttons").Click();

        page.WaitForAssertion(() => Assert.Equal("Recalculate requested for Claw hammer", page.Find(".method-request").TextContent));
    }

    [Fact]
    public void ImageViewerShowsTheFirstImageAndThumbnailsOnlyForTwoOrMore()
    {
        // Photos of products 1 and 2 as stored; the ! asserts that Property finds Photo.
        var photos = new[] { "1", "2" }.Select(k => Controllers.Stored("Products", k).Property("Photo")!).ToList();
        var first = Convert.ToBase64String((byte[])photos[0].Value);

        var view = RenderView(EditState("Products", "1"));
        // The src ends with the base64 of the bytes, so EndsWith compares without depending on
        // what comes before it.
        Assert.EndsWith(first, view.Find(".BeViewForm-container .main-photo-container img").GetAttribute("src"));
        // With a single photo, no thumbnail is drawn.
        Assert.Empty(view.FindAll(".sub-photo-container"));

        // Rendering the viewer alone with both photos brings up a thumbnail for each, in order.
        var viewer = Render<BeViewImageViewer>(p => p.Add(x => x.ImageBeps, photos));
        Assert.EndsWith(first, viewer.Find(".main-photo-container img").GetAttribute("src"));
        // Splitting src at the comma keeps the base64 part that follows the data URL header.
        Assert.Equal(photos.Select(x => Convert.ToBase64String((byte[])x.Value)), viewer.FindAll(".sub-photo-container img").Select(x => x.GetAttribute("src").Split(',')[1]));
    }
}
