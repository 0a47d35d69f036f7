/*
 * Shows the rows of a DataTable as an HTML table, and clicking a row reports that row's key and
 * value to the parent. OnParametersSet runs before each render and fills AvailableColumns with
 * every column name except the key column. BuildRenderTree then uses that list for both the header
 * and the cells. When SearchTerm is set, rows with no cell containing it, compared
 * case-insensitively, are skipped, and matching cells get a highlight class. A click passes the
 * row to ThisIsClicked, which reads the key and value columns and invokes OnItemSelection.
 */
using Silver.Blazor.ExtendedServices;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components;
using System.Data;
using Microsoft.AspNetCore.Components.Web;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public class LookUpTable : SilverSolutionComponentBase
    {
        [Inject]
        private IAppState appState { get; set; } = default!;
        /// <summary>
        /// Reading this before a value is set throws, so the key column is required. It is read in
        /// OnParametersSet and again on every row click.
        /// </summary>
        [Parameter]
        public string KeyColumnName { get => _keyColumnName  ?? throw new NotImplementedException("KeyColumnName is not set this is required to identify the key column in the lookup"); set => _keyColumnName = value; }
        public List<string>? AvailableColumns { get; set; }
        /// <summary>
        /// Gets or sets the search term that is used to filter the rows of the data table.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> value representing the search term.
        /// </value>
        [Parameter]
        public string? SearchTerm { get; set; }
        private string? _keyColumnName { get; set; }
        /// <summary>
        /// Like KeyColumnName, this throws when unset, but it is only read when a row is clicked,
        /// so a missing value surfaces at that point.
        /// </summary>
        [Parameter]
        public string ValueColumnName { get => _valueColumnName ?? throw new NotImplementedException("ValueColumnName is not set this is required to identify the key column in the lookup"); set => _valueColumnName = value; }
        private string? _valueColumnName { get; set; }
        [Parameter]
        public DataTable SilverLookupTable { get; set; } = null!;
        [Parameter]
        public EventCallback<KeyValuePair<string, string>> OnItemSelection { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null or empty table renders only the translated message, with no table or header.
            if (SilverLookupTable == null || SilverLookupTable.Rows.Count == 0)
            {
                builder.OpenElement(15, "h4");
                builder.AddContent(16, appState.Translate("No records found!"));
                builder.CloseElement();
                return;
            }

            var columns = AvailableColumns ?? new List<string>();

            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table table-striped table-responsive lookup-table");

            builder.OpenElement(2, "thead");
            builder.OpenElement(3, "tr");
            foreach (var column in columns)
            {
                builder.OpenElement(4, "th");
                builder.AddAttribute(5, "scope", "col");
                builder.AddContent(6, appState.Translate(column));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(8, "tbody");
            foreach (DataRow row in SilverLookupTable.Rows)
            {
                // With no search term every row is shown. Otherwise SearchTermIsInRow checks all
                // cells of the row, including the key column that is not displayed.
                if (SearchTerm != null && !SearchTermIsInRow(row))
                {
                    continue;
                }

                builder.OpenElement(9, "tr");
                // The lambda captures this row, so each rendered row reports its own key and
                // value.
                builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ThisIsClicked(row)));
                builder.AddAttribute(11, "class", "sbel-row");
                foreach (var column in columns)
                {
                    var cell = row[column];
                    builder.OpenElement(12, "td");
                    // Marks the cell when it holds the search term. For example, with SearchTerm
                    // "ab", a cell "XABY" is marked because both sides are lowercased.
                    builder.AddAttribute(13, "class", SearchTermIsInColumn(cell) ? "bg-warning" : "");
                    builder.AddContent(14, cell.ToString());
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            // Rebuilt on every parameter update so columns from a previous table do not remain.
            // With a null table the list stays empty.
            AvailableColumns = new List<string>();
            if (SilverLookupTable != null)
            {
                foreach(DataColumn c in SilverLookupTable.Columns)
                {
                    if(c.ColumnName != KeyColumnName)
                    {
                        AvailableColumns.Add(c.ColumnName);
                    }
                }
            }
        }

        public async Task ThisIsClicked(DataRow row)
        {
            // Both columns are read by name from the clicked row, so a name that is not in the
            // table makes the DataRow indexer throw.
            await OnItemSelection.InvokeAsync(KeyValuePair.Create(row[KeyColumnName].ToString()!, row[ValueColumnName].ToString()!));

        }
        /// <summary>
        /// Determines whether the search term is contained in any column of a given row.
        /// </summary>
        /// <param name="row">The row to be searched.</param>
        /// <returns>True if the search term is found in any column, false otherwise.</returns>
        public bool SearchTermIsInRow(DataRow row)
        {
            foreach (var cell in row.ItemArray)
            {
                if (SearchTermIsInColumn(cell))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Determines whether the search term is present in the given object.
        /// </summary>
        /// <param name="obj">The object to be searched.</param>
        /// <returns>True if the search term is present in the object, otherwise false.</returns>
        public bool SearchTermIsInColumn(object? obj)
        {
            // A null cell or a null SearchTerm never matches. Otherwise this is a lowercase
            // substring test.
            if (SearchTerm != null && obj != null && obj.ToString()!.ToLower().Contains(SearchTerm.ToLower()))
            {
                return true;
            }
            return false;
        }
    }
}
