using Bunit;
using Xunit;

namespace Silver.Blazor.Tests;

public class CopyActionTests : SampleContext
{
    [Fact]
    public void Explore()
    {
        var view = RenderView(EditState("Products", "1"));
        view.WaitForAssertion(() => view.Find("button.copy-action"));
        view.Find("button.copy-action").Click();
        try { view.WaitForAssertion(() => view.Find(".sf-dialog"), TimeSpan.FromSeconds(1)); } catch (Exception e) { Console.WriteLine(e.Message); }
        File.WriteAllText("/tmp/explore/copy.html", view.Markup);
    }
}
