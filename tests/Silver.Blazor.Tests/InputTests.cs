using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Components.Forms;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Xunit;

namespace Silver.Blazor.Tests;

public class InputTests : SampleContext
{
    private SbeEditState state;
    private IRenderedComponent<ContainerFragment> view;

    private IBusinessEntity Data => state.Sbe.Data;

    private IBusinessEntity Stored(string key = "1") => Controllers.GetSbeAsync(Controllers.GetController("Products"), key).Result.Data;

    /// <summary>Product 1 with every field shown, switched to edit mode by its Edit button.</summary>
    private void Edit(Action<SbeEditState> setUp = null)
    {
        state = EditState("Products", "1");
        state.PeriorityState.Periority = 3;
        setUp?.Invoke(state);
        view = RenderView(state);
        Button("Edit").Click();
        view.WaitForAssertion(() => Assert.NotEmpty(view.FindAll(".input-wrapper")));
    }

    private IElement Button(string text) => view.FindAll("button").First(x => x.TextContent.Trim() == text);

    private IElement Field(string label) => view.FindAll(".sbep-container").First(x => x.QuerySelector(".label-inner .label")?.TextContent.Trim() == label);

    private IRenderedComponent<FileInput> FileField(string name) => view.FindComponents<FileInput>().Single(x => x.Instance.LabelBep.Name == name);

    private void Save()
    {
        Button("Save").Click();
        view.WaitForAssertion(() => Button("Update").Click());
        view.WaitForAssertion(() => Assert.False(state.EditMode));
    }

    [Fact]
    public void LookupSearchesSelectsAndReloadsTheDependentLookup()
    {
        Edit();
        Field("Category").QuerySelector(".lookup-open").Click();
        view.WaitForAssertion(() => Assert.Equal(["Tools", "Garden"], view.FindAll(".lookup-table tbody tr").Select(x => x.TextContent)));
        view.Find(".lookup-search").Input("gar");
        view.WaitForAssertion(() => Assert.Equal(["Garden"], view.FindAll(".lookup-table tbody tr").Select(x => x.TextContent)));

        view.Find(".lookup-table tbody tr").Click();

        view.WaitForAssertion(() => Assert.Equal("Garden", Field("Category").QuerySelector("input").GetAttribute("value")));
        Assert.Equal(2, Data.Property("CategoryId").Value);
        Assert.Null(Data.Property("SubCategoryId").Value);
        Assert.Null(Data.Property("SubCategoryId").LookUpValue);
        Field("Sub category").QuerySelector(".lookup-open").Click();
        view.WaitForAssertion(() => Assert.Equal(["Hoses", "Seeds"], view.FindAll(".lookup-table tbody tr").Select(x => x.TextContent)));
    }

    [Fact]
    public void FileUploadToTheDatabaseStoresTheFileAndClearEmptiesIt()
    {
        Edit();
        var manual = FileField("ManualName");
        manual.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("New manual", "new.txt"));
        view.WaitForAssertion(() => Assert.Equal("new.txt", Data.Property("ManualName").Value));
        Save();
        Assert.Equal("New manual"u8.ToArray(), Stored().Property("ManualData").Value);

        Button("Edit").Click();
        view.WaitForAssertion(() => manual.Find("button.btn-outline-dark").Click());
        view.WaitForAssertion(() => Assert.Null(Data.Property("ManualName").Value));
        Assert.Null(Data.Property("ManualData").Value);
    }

    [Fact]
    public void RangeInputsStoreTheirStartAndEndProperties()
    {
        Edit();
        Field("Available").QuerySelector(".sf-start-date").Change("2026-03-01");
        Field("Available").QuerySelector(".sf-end-date").Change("2026-04-30");
        Field("Order quantity").QuerySelector(".range-start").Change("7");
        Field("Order quantity").QuerySelector(".range-end").Change("20");
        view.WaitForAssertion(() => Assert.Equal("7 – 20", Field("Order quantity").QuerySelector(".range-text").TextContent));

        Save();

        var stored = Stored();
        Assert.Equal(new DateTime(2026, 3, 1), stored.Property("AvailableFrom").Value);
        Assert.Equal(new DateTime(2026, 4, 30), stored.Property("AvailableTo").Value);
        Assert.Equal((7, 20), (stored.Property("MinQty").Value, stored.Property("MaxQty").Value));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ThumbnailInputTakesOnlyAnImage(bool image)
    {
        Edit();
        var old = Data.Property("Photo").Value;
        var bytes = image ? (byte[])Stored("2").Property("Photo").Value : "not an image"u8.ToArray();

        view.FindComponent<ThumbnailInput>().FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(bytes, "photo.png"));

        view.WaitForAssertion(() => Assert.Equal(!image, Field("Photo").TextContent.Contains("Photo is not a valid image")));
        Assert.Equal(image ? bytes : old, Data.Property("Photo").Value);
    }

    [Fact]
    public void SaveShowsEveryInputsValidationMessageAndStops()
    {
        Edit(s => s.Sbe.Data.Property("ManualName").Required = true);
        Field("Quantity").QuerySelector("input").Change("abc");
        view.WaitForAssertion(() => Assert.Equal("Quantity must be a number", Field("Quantity").QuerySelector(".error").TextContent));
        FileField("ManualName").Find("button.btn-outline-dark").Click();
        FileField("SheetName").Instance.Uploading = true;

        Button("Save").Click();

        view.WaitForAssertion(() => Assert.Equal("ManualData is Required!", FileField("ManualName").Find(".error").TextContent));
        Assert.Equal("SheetKey is Uploading", FileField("SheetName").Find(".error").TextContent);
        Assert.Equal("Quantity must be a number", Field("Quantity").QuerySelector(".error").TextContent);
        Assert.DoesNotContain("Do you confirm this update?", view.Markup);
        Assert.Equal(3, Stored().Property("Quantity").Value);
    }
}
