/*
 * Tests the reply thread of product 1: posting a top-level reply, replying inline under another
 * reply, keeping a draft across a redraw, a refused edit, and edits and deletes governed by
 * rights. ShowReplies renders the view and waits for the first reply, setting the view field that
 * Items reads. Each test that uses these helpers therefore calls it first. Results are checked
 * both in the rendered thread and in the stored Comments rows, compared as ProductId, ParentId,
 * Author and Text.
 */
using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using Silver.BusinessEntities;
using Xunit;

namespace Silver.Blazor.Tests;

public class ReplyTests : SampleContext
{
    private IRenderedComponent<ContainerFragment> view;

    /// <summary>Product 1's page once its replies are listed.</summary>
    private void ShowReplies()
    {
        view = RenderView(EditState("Products", "1"));
        view.WaitForAssertion(() => Assert.NotEmpty(Items()));
    }

    /// <summary>
    /// The child combinators stop at the first reply container under the tab pane, so only
    /// top-level replies are returned.
    /// </summary>
    private IReadOnlyList<IElement> Items() => view.FindAll(".tab-pane > .reply-container > .reply-inner");

    /// <summary>Clicks the first button with the text: a reply's own buttons come before those of its nested replies.</summary>
    private static void Click(IElement scope, string text) => scope.QuerySelectorAll("button").First(x => x.TextContent.Trim() == text).Click();

    /// <summary>
    /// Reads only the reply's own button bar, a direct child, so buttons of nested replies or of an
    /// open form are left out.
    /// </summary>
    private static IEnumerable<string> OwnButtons(IElement reply) => reply.Children.Single(x => x.ClassName == "upsert-buttons").Children.Where(x => x.LocalName == "button").Select(x => x.TextContent);

    /// <summary>
    /// The form's first input takes the author and its second input takes the text.
    /// </summary>
    private static void Fill(IElement form, string author, string text)
    {
        form.QuerySelectorAll("input")[0].Change(author);
        form.QuerySelectorAll("input")[1].Change(text);
    }

    /// <summary>
    /// For example, a top-level reply by Bo on product 1 gives [1, null, Bo, text].
    /// </summary>
    private static object[] Row(IBusinessEntity reply) =>
        new[] { "ProductId", "ParentId", "Author", "Text" }.Select(x => reply.Property(x).Value).ToArray();

    [Fact]
    public void PostedReplyIsStoredForTheRecordAndListed()
    {
        ShowReplies();
        Assert.Equal(["Ada: Is the handle wooden?"], Items().Select(x => x.QuerySelector(".reply-card").TextContent));

        Fill(view.Find(".reply-form"), "Bo", "Is it heavy?");
        // The direct-child path picks the top-level post button rather than one under a reply.
        view.Find(".tab-pane > .reply-container > .upsert-buttons > button").Click();

        // [^1] takes the newest stored comment, and a null ParentId marks it as top-level.
        view.WaitForAssertion(() => Assert.Equal([1, null, "Bo", "Is it heavy?"], Row(Controllers.Stored("Comments")[^1])));
        view.WaitForAssertion(() => Assert.Equal(2, Items().Count));
        Assert.Equal("Bo: Is it heavy?", Items()[1].QuerySelector(".reply-card")?.TextContent);
        // After posting, the form's inputs are emptied.
        Assert.All(view.FindAll(".reply-form input"), x => Assert.Equal("", x.GetAttribute("value")));
    }

    [Fact]
    public void InlineReplyIsStoredUnderItsParentAndShownThere()
    {
        ShowReplies();
        Click(Items()[0], "Reply");
        // Fill runs inside the wait because the inline form appears only after the redraw that
        // follows the Reply click.
        view.WaitForAssertion(() => Fill(Items()[0].QuerySelector(".be-view-inline-reply"), "Bo", "Thanks"));
        Click(Items()[0].QuerySelector(".be-view-inline-reply"), "Save");

        // ParentId 1 ties the new reply to comment 1.
        view.WaitForAssertion(() => Assert.Equal([1, 1, "Bo", "Thanks"], Row(Controllers.Stored("Comments")[^1])));
        // The new reply is listed after the existing answer under comment 1.
        view.WaitForAssertion(() => Assert.Equal(["Shop: Yes, hickory.", "Bo: Thanks"],
            Items()[0].QuerySelectorAll(".reply-inner > .reply-container > .reply-inner .reply-card").Select(x => x.TextContent)));
    }

    [Fact]
    public void AReplyBeingWrittenIsKeptWhenThePageIsDrawnAgain()
    {
        var page = Render<Example.Components.Pages.Record>(p => p.Add(x => x.Controller, "Products").Add(x => x.Key, "1"));
        page.WaitForAssertion(() => Fill(page.Find(".reply-form"), "Bo", "Draft"), Patience);
        // Clicking Recalculate makes the page show the method request, and the draft inputs must
        // still hold their values afterwards.
        page.Button("Recalculate", ".action-buttons").Click();

        page.WaitForAssertion(() => page.Find(".method-request"));
        Assert.Equal(["Bo", "Draft"], page.FindAll(".reply-form input").Select(x => x.GetAttribute("value")));
    }

    [Fact]
    public async Task AnEditTheStoreRefusesStaysInEditModeWithItsError()
    {
        ShowReplies();
        Click(Items()[0], "Edit");
        view.WaitForAssertion(() => Fill(Items()[0], "Ada", "Is the handle oak?"));
        // Comment 1 is deleted from storage while it is being edited, so the save fails with an
        // error that names key 1.
        await Controllers.DeleteSbeAsync(Controllers.Stored("Comments", "1"));
        Click(Items()[0], "Save");

        view.WaitForAssertion(() => Assert.Contains("key 1", Items()[0].QuerySelector(".errors-component")?.TextContent));
        // The reply stays in edit mode and still offers Save and Cancel.
        Assert.Equal(["Save", "Cancel"], OwnButtons(Items()[0]));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RepliesAreEditedAndDeletedAsRightsAllow(bool allowed)
    {
        var rights = Solution.BusinessControllers.Single(x => x.Name == "Comments").Rights;
        rights.Update = rights.Delete = allowed;
        ShowReplies();
        // Reply is offered either way, while Edit and Delete appear only with the rights.
        Assert.Equal(allowed ? ["Edit", "Delete", "Reply"] : ["Reply"], OwnButtons(Items()[0]));
        if (!allowed) return;

        Click(Items()[0], "Edit");
        view.WaitForAssertion(() => Fill(Items()[0], "Ada", "Is the handle oak?"));
        Click(Items()[0], "Save");
        // Stored(...)[0] is comment 1, edited in place and still top-level.
        view.WaitForAssertion(() => Assert.Equal([1, null, "Ada", "Is the handle oak?"], Row(Controllers.Stored("Comments")[0])));
        view.WaitForAssertion(() => Assert.Equal("Ada: Is the handle oak?", Items()[0].QuerySelector(".reply-card")?.TextContent));

        Click(Items()[0], "Delete");
        // Delete removes comment 1 from storage, and the view then lists no top-level reply.
        view.WaitForAssertion(() => Assert.DoesNotContain(Controllers.Stored("Comments"), x => x.EntityIdentifier == "1"));
        view.WaitForAssertion(() => Assert.Empty(Items()));
    }
}
