using Bunit;
using Xunit;

namespace Silver.Blazor.Tests;

public class ShowRecordTests : SampleContext
{
    [Fact]
    public void DefaultLayoutGroupsFieldsByHeaderAndShowsTheirValues()
    {
        var view = RenderView(EditState("Products", "1"));

        view.WaitForAssertion(() => Assert.Contains(view.FindAll(".title-container h3"), x => x.TextContent == "Claw hammer"));
        var headers = view.FindAll(".beview-form-header .Header").Select(x => x.TextContent).ToList();
        Assert.Equal(headers.OrderBy(x => x, StringComparer.Ordinal), headers);
        Assert.Contains("********", view.Markup);
        Assert.Contains("Tools", view.Markup);
    }
}
