/*
 * Loads the records of a sub controller that belong to the record being edited and shows them as a
 * paged table. OnParametersSetAsync reloads only when the sub controller instance or the main
 * record's key text changes, querying with an equality filter on the foreign key and deriving the
 * visible columns. BuildRenderTree filters the loaded records by the search text when searching is
 * enabled, clamps the current page, and renders the title, search box, loading indicator, table
 * and pager. Search input and pager clicks only change the search and page fields, and the event
 * callbacks redraw the component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessEntities;
using Silver.Configuration;
using Silver.Models;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents;

/// <summary>
/// Table of the sub controller's records whose foreign key holds the main record's key, paged,
/// with an optional title and search box.
/// </summary>
public class SubControllerView : SilverSolutionComponentBase
{
    [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }

    [Inject] private IControllerService controllerService { get; set; }
    [Inject] private IInteractiveAuthorizationOperations AuthorizationOperations { get; set; }

    [Parameter] public BusinessSubController SubController { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public int PageSize { get; set; } = 15;
    [Parameter] public bool ShowSearchBtn { get; set; }
    [Parameter] public bool ShowTitle { get; set; }

    private List<SilverBusinessEntity> records = new();
    private List<BusinessEntityProperty> columns = new();
    private bool isLoading;
    private string search = "";
    private int page;
    /// <summary>
    /// The controller and key of the last load; together they decide whether new parameters need
    /// another query.
    /// </summary>
    private BusinessSubController loadedController;
    private string loadedKey;

    protected override async Task OnParametersSetAsync()
    {
        var key = SbeEditState.Sbe.Data.KeyProperty.ValueToString;
        // A key that was empty before and is still empty also returns here, so a record without a
        // key is not queried again.
        if (loadedController == SubController && loadedKey == key)
        {
            return;
        }
        loadedController = SubController;
        loadedKey = key;
        // The reset comes before the empty-key check, so a record without a key shows an empty
        // table instead of the previous record's rows.
        page = 0;
        records = new();
        columns = new();
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        isLoading = true;
        try
        {
            var bc = controllerService.GetController(SubController.ControllerName);
            var searchFields = new List<SearchFieldModel>
            {
                new() { PropertyName = SubController.ForeignKeyProperty, Operator = "EQ", Value = SbeEditState.Sbe.Data.KeyProperty.Value }
            };
            // The query runs through the authorization operations; on a failed result, records
            // stays the empty list from the reset above.
            var result = await AuthorizationOperations.RunAsync(async () => await controllerService.GetSbelAsync(bc, searchFields));
            if (result.Succeeded)
            {
                records = result.Value;
            }
            // Columns come from the first record, or from a new entity of the controller's main
            // configuration when nothing was found, so the header still shows; hidden properties
            // are left out and the rest are ordered by their mapping position.
            var template = records.FirstOrDefault()?.Data ?? bc.InstantiateBusinessEntity(bc.MainBusinessEntity.Data.Configuration, false);
            columns = template.Properties.Where(p => !p.HideFromUI).OrderBy(p => p.Mapping.OrdinalPosition).ToList();
        }
        catch (Exception e)
        {
            // The exception is reported through ManageError; isLoading is still cleared below, so
            // the table shows with whatever records and columns were set before the exception.
            ManageError(e);
        }
        isLoading = false;
    }

    private static string CellText(BusinessEntityProperty property)
    {
        // Binary values such as images have no text form, so they show as empty cells and never
        // match a search.
        if (property == null || property.Value is byte[])
        {
            return "";
        }
        // Lookup properties show their display value rather than the stored key, so a search
        // matches the text the user sees.
        return property.LookUpValue != null ? property.UIValue?.ToString() ?? "" : property.ValueToString;
    }

    private List<SilverBusinessEntity> FilteredRecords()
    {
        if (!ShowSearchBtn || string.IsNullOrWhiteSpace(search))
        {
            return records;
        }
        // A record matches when the cell text of any visible column contains the trimmed search
        // text, ignoring case.
        return records.Where(r => columns.Any(c => CellText(r.Data.Property(c.Name)).Contains(search.Trim(), StringComparison.OrdinalIgnoreCase))).ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A PageSize of zero or less falls back to 15 rows.
        var size = PageSize > 0 ? PageSize : 15;
        var rows = FilteredRecords();
        // This is ceiling division with at least one page: 31 rows at 15 per page gives (31 + 14)
        // / 15 = 3 pages, and 0 rows gives 0, which is raised to 1.
        var pageCount = Math.Max(1, (rows.Count + size - 1) / size);
        // The clamp keeps page inside the range when the row count shrinks; with page index 2 and
        // only 10 rows left, pageCount is 1 and page becomes 0.
        page = Math.Min(page, pageCount - 1);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "sub-controller-view");

        // An explicit Title shows even when ShowTitle is false; without one, the sub controller's
        // UI name is used.
        if (ShowTitle || Title != null)
        {
            builder.OpenElement(2, "h5");
            builder.AddAttribute(3, "class", "sub-controller-title");
            builder.AddContent(4, Title ?? SubController.UiName);
            builder.CloseElement();
        }

        if (ShowSearchBtn)
        {
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", "search");
            builder.AddAttribute(7, "class", "form-control form-control-sm mb-2 sub-controller-search");
            builder.AddAttribute(8, "placeholder", "Search");
            builder.AddAttribute(9, "value", search);
            builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                // Each keystroke resets to the first page, since the old page may not exist in the
                // filtered rows.
                search = e.Value?.ToString() ?? "";
                page = 0;
            }));
            builder.CloseElement();
        }

        builder.OpenComponent<SilverLoading>(11);
        builder.AddComponentParameter(12, "Loading", isLoading);
        builder.AddComponentParameter(13, "Message", "Loading...");
        builder.CloseComponent();

        if (!isLoading)
        {
            builder.OpenElement(14, "table");
            builder.AddAttribute(15, "class", "table table-sm table-hover sub-controller-table");
            builder.OpenElement(16, "thead");
            builder.OpenElement(17, "tr");
            foreach (var column in columns)
            {
                builder.OpenElement(18, "th");
                builder.AddContent(19, string.IsNullOrEmpty(column.Mapping.Label.LabelText) ? column.Name : column.Mapping.Label.LabelText);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(20, "tbody");
            // Page index 2 at 15 rows skips 30 rows and shows rows 31 to 45 of the filtered list.
            foreach (var record in rows.Skip(page * size).Take(size))
            {
                builder.OpenElement(21, "tr");
                foreach (var column in columns)
                {
                    builder.OpenElement(22, "td");
                    builder.AddContent(23, CellText(record.Data.Property(column.Name)));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            if (rows.Count == 0)
            {
                builder.OpenElement(24, "tr");
                builder.OpenElement(25, "td");
                // The colspan is at least 1, so the message cell stays valid when no columns were
                // derived.
                builder.AddAttribute(26, "colspan", Math.Max(1, columns.Count));
                builder.AddContent(27, "No records found!");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            if (pageCount > 1)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "sub-controller-pager d-flex align-items-center gap-2");
                builder.OpenElement(30, "button");
                builder.AddAttribute(31, "type", "button");
                builder.AddAttribute(32, "class", "btn btn-sm btn-secondary");
                // The buttons are disabled at either end, so a click's page-- or page++ stays
                // within 0 and pageCount - 1.
                builder.AddAttribute(33, "disabled", page == 0);
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => page--));
                builder.AddContent(35, "Previous");
                builder.CloseElement();
                builder.OpenElement(36, "span");
                builder.AddContent(37, $"Page {page + 1} of {pageCount}");
                builder.CloseElement();
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "type", "button");
                builder.AddAttribute(40, "class", "btn btn-sm btn-secondary");
                builder.AddAttribute(41, "disabled", page >= pageCount - 1);
                builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => page++));
                builder.AddContent(43, "Next");
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        builder.CloseElement();
    }
}
