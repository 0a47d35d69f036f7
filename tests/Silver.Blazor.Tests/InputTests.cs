/*
 * Exercises the editing inputs of product 1: lookups, file uploads to the database and to a file
 * server, date and number ranges, the thumbnail input and validation on save. Each test calls
 * Edit, which renders the view with every field shown and switches it to edit mode, and then
 * changes inputs. Most tests then call Save, which confirms the update and waits for edit mode to
 * end, before reading the stored row back through Controllers.Stored. Edit sets the state and view
 * fields that every helper reads, so it must run first.
 */
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using Silver.Blazor.Components.BusinessEntity.Property;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Stubs.FileServer;
using Xunit;

namespace Silver.Blazor.Tests;

public class InputTests : SampleContext
{
    private SbeEditState state;
    private IRenderedComponent<ContainerFragment> view;

    /// <summary>
    /// This is the entity the inputs change during editing; the database copy is read separately
    /// through Controllers.Stored.
    /// </summary>
    private IBusinessEntity Data => state.Sbe.Data;

    /// <summary>Product 1 with every field shown, switched to edit mode by its Edit button.</summary>
    private void Edit(Action<SbeEditState> setUp = null)
    {
        state = EditState("Products", "1");
        // Setting the priority before rendering means the first render already draws every field.
        state.PeriorityState.Periority = 3;
        // setUp runs after the state is built but before rendering, so a test can change field
        // mappings or flags that the render then uses.
        setUp?.Invoke(state);
        view = RenderView(state);
        view.Button("Edit").Click();
        // Edit mode counts as reached once any .input-wrapper is drawn.
        view.WaitForAssertion(() => Assert.NotEmpty(view.FindAll(".input-wrapper")));
    }

    /// <summary>
    /// Picks the FileInput whose label property has the given name, such as ManualName or
    /// SheetName; Single throws if none or several match.
    /// </summary>
    private IRenderedComponent<FileInput> FileField(string name) => view.FindComponents<FileInput>().Single(x => x.Instance.LabelBep.Name == name);

    private void Save()
    {
        // Save asks for confirmation, and clicking Update answers it; the wait ends once the state
        // leaves edit mode.
        view.Button("Save").Click();
        view.Button("Update").Click();
        view.WaitForAssertion(() => Assert.False(state.EditMode));
    }

    [Theory]
    [InlineData("gar", "Garden", 2, null, new[] { "Hoses", "Seeds" })]
    [InlineData("too", "Tools", 1, 1, new[] { "Hammers", "Saws" })]
    public void LookupSearchesSelectsAndReloadsTheDependentLookup(string search, string category, int key, int? subCategory, string[] subCategories)
    {
        Edit();
        // Reads the text of every row in the open lookup table.
        string[] Rows() => view.FindAll(".lookup-table tbody tr").Select(x => x.TextContent).ToArray();
        view.Field("Category").QuerySelector(".lookup-open").Click();
        // Without a filter, the Category lookup lists Tools and then Garden.
        view.WaitForAssertion(() => Assert.Equal(["Tools", "Garden"], Rows()));
        // The search text leaves only the one category that matches it.
        view.Find(".lookup-search").Input(search);
        view.WaitForAssertion(() => Assert.Equal([category], Rows()));

        view.Find(".lookup-table tbody tr").Click();

        view.WaitForAssertion(() => Assert.Equal(category, view.Field("Category").QuerySelector("input").GetAttribute("value")));
        // Choosing a category writes its key to CategoryId. Choosing Garden (2) leaves
        // SubCategoryId null, while choosing Tools (1) keeps subcategory 1 with its looked-up name
        // Hammers.
        Assert.Equal(key, Data.Property("CategoryId").Value);
        Assert.Equal(subCategory, Data.Property("SubCategoryId").Value);
        Assert.Equal(subCategory == null ? null : "Hammers", Data.Property("SubCategoryId").LookUpValue);
        view.Field("Sub category").QuerySelector(".lookup-open").Click();
        // The subcategory lookup then lists only the children of the chosen category.
        view.WaitForAssertion(() => Assert.Equal(subCategories, Rows()));
    }

    [Fact]
    public void FileUploadToTheDatabaseStoresTheFileAndClearEmptiesIt()
    {
        Edit();
        var manual = FileField("ManualName");
        // UploadFiles feeds the text, as a file named new.txt, to the InputFile inside the field.
        manual.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("New manual", "new.txt"));
        // The field keeps the file's name in ManualName, and the file's bytes are checked in the
        // stored ManualData after Save.
        view.WaitForAssertion(() => Assert.Equal("new.txt", Data.Property("ManualName").Value));
        Save();
        // The u8 suffix gives the UTF-8 bytes of the text, which must equal the stored ManualData.
        Assert.Equal("New manual"u8.ToArray(), Controllers.Stored("Products", "1").Property("ManualData").Value);

        view.Button("Edit").Click();
        // Find fails until the rerendered field shows its clear button, so the click is retried
        // inside the wait.
        view.WaitForAssertion(() => manual.Find("button.btn-outline-dark").Click());
        // Clearing empties both the name property and the data property.
        view.WaitForAssertion(() => Assert.Null(Data.Property("ManualName").Value));
        Assert.Null(Data.Property("ManualData").Value);
    }

    [Fact]
    public async Task FileUploadToTheFileServerStoresTheReturnedKeyAndName()
    {
        var server = WebApplication.CreateSlimBuilder();
        // Port 0 lets the system choose a free port for this in-process host.
        server.WebHost.UseUrls("http://127.0.0.1:0");
        server.Logging.ClearProviders();
        await using var app = server.Build();
        var files = Directory.CreateTempSubdirectory("silver-files").FullName;
        // Serves a file endpoint under /fileserver that keeps its files in the temporary folder.
        app.MapFileServerStandIn("/fileserver", files);
        await app.StartAsync();
        // The SheetName mapping is pointed at the running host before rendering, so the upload
        // goes over HTTP to it.
        Edit(s => s.Sbe.Data.Property("SheetName").Mapping.FileServerEndpoint = app.Urls.Single() + "/fileserver");

        FileField("SheetName").FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("a,b", "sheet.csv"));

        view.WaitForAssertion(() => Assert.Equal("sheet.csv", Data.Property("SheetName").Value), Patience);
        // Once the name is set, the upload has finished, so Uploading must be back to false.
        Assert.False(FileField("SheetName").Instance.Uploading);
        // The key returned for the upload is read before Save, so it can be compared with the
        // stored SheetKey.
        var key = Data.Property("SheetKey").Value;
        Save();
        var stored = Controllers.Stored("Products", "1");
        Assert.Equal(("sheet.csv", key), (stored.Property("SheetName").Value, stored.Property("SheetKey").Value));
        // The secondary button opens a dialog that shows the file's text, so "a,b" shows the
        // content came back intact.
        FileField("SheetName").Find("button.btn-secondary").Click();
        view.WaitForAssertion(() => Assert.Equal("a,b", view.Find(".sf-dialog .data-preview-text").TextContent), Patience);
        // Removes the files folder; the host itself is disposed through await using.
        Directory.Delete(files, true);
    }

    [Fact]
    public void RangeInputsStoreTheirStartAndEndProperties()
    {
        Edit();
        // A date range field has separate start and end inputs, which map to AvailableFrom and
        // AvailableTo.
        view.Field("Available").QuerySelector(".sf-start-date").Change("2026-03-01");
        view.Field("Available").QuerySelector(".sf-end-date").Change("2026-04-30");
        view.Field("Order quantity").QuerySelector(".range-start").Change("7");
        view.Field("Order quantity").QuerySelector(".range-end").Change("20");
        view.WaitForAssertion(() => Assert.Equal("7 – 20", view.Field("Order quantity").QuerySelector(".range-text").TextContent));
        // A start above the end is pulled down to the end: entering 30 with an end of 20 shows "20
        // – 20".
        view.Field("Order quantity").QuerySelector(".range-start").Change("30");
        view.WaitForAssertion(() => Assert.Equal("20 – 20", view.Field("Order quantity").QuerySelector(".range-text").TextContent));

        Save();

        var stored = Controllers.Stored("Products", "1");
        Assert.Equal(new DateTime(2026, 3, 1), stored.Property("AvailableFrom").Value);
        Assert.Equal(new DateTime(2026, 4, 30), stored.Property("AvailableTo").Value);
        // MinQty and MaxQty store the clamped range, so both are 20.
        Assert.Equal((20, 20), (stored.Property("MinQty").Value, stored.Property("MaxQty").Value));
    }

    [Fact]
    public void AClearedStartDateIsStoredAsNoDateWithoutAMessage()
    {
        Edit();
        // Input with an empty string clears the start date as typing would.
        view.Field("Available").QuerySelector(".sf-start-date").Input("");

        Save();

        // The cleared date is stored as null, and the field shows no error text.
        Assert.Null(Controllers.Stored("Products", "1").Property("AvailableFrom").Value);
        Assert.Equal("", view.Field("Available").QuerySelector(".error").TextContent.Trim());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ThumbnailInputTakesOnlyAnImage(bool image)
    {
        Edit();
        var old = Data.Property("Photo").Value;
        // The valid case uses the bytes of product 2's stored photo as a known image; the invalid
        // case uses plain text under a .png name.
        var bytes = image ? (byte[])Controllers.Stored("Products", "2").Property("Photo").Value : "not an image"u8.ToArray();

        view.FindComponent<ThumbnailInput>().FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(bytes, "photo.png"));

        view.WaitForAssertion(() =>
        {
            // A valid image replaces Photo, while an invalid one leaves the old value in place and
            // shows the message.
            Assert.Equal(image ? bytes : old, Data.Property("Photo").Value);
            Assert.Equal(!image, view.Field("Photo").TextContent.Contains("Photo is not a valid image"));
        });
        // In either case, the message is gone after saving.
        Save();
        Assert.DoesNotContain("not a valid image", view.Field("Photo").TextContent);
    }

    [Fact]
    public void SaveShowsEveryInputsValidationMessageAndStops()
    {
        // ManualName is made required before rendering, so clearing it below fails validation.
        Edit(s => s.Sbe.Data.Property("ManualName").Required = true);
        // Entering "abc" in a numeric field gives its parse message at once.
        view.Field("Quantity").QuerySelector("input").Change("abc");
        view.WaitForAssertion(() => Assert.Equal("Quantity must be a number", view.Field("Quantity").QuerySelector(".error").TextContent));
        FileField("ManualName").Find("button.btn-outline-dark").Click();
        // Setting Uploading to true makes the sheet field report an upload still in progress.
        FileField("SheetName").Instance.Uploading = true;

        // Save validates every input before it asks for confirmation.
        view.Button("Save").Click();

        // Each of the three inputs shows its own message, and the required and uploading messages
        // name the data properties.
        view.WaitForAssertion(() => Assert.Equal("ManualData is Required!", FileField("ManualName").Find(".error").TextContent));
        Assert.Equal("SheetKey is Uploading", FileField("SheetName").Find(".error").TextContent);
        Assert.Equal("Quantity must be a number", view.Field("Quantity").QuerySelector(".error").TextContent);
        // No confirmation is asked, and the stored Quantity stays 3.
        Assert.DoesNotContain("Do you confirm this update?", view.Markup);
        Assert.Equal(3, Controllers.Stored("Products", "1").Property("Quantity").Value);
    }
}
