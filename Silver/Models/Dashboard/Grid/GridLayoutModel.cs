/*
 * Turns a details-page layout's column and row counts into CSS grid-template strings that its
 * tiles are placed on.
 */
namespace Silver.Models.Dashboard.Grid
{
    /// <summary>
    /// A CSS grid layout of a record's details page.
    /// </summary>
    public class GridLayoutModel
    {
        public string Id { get; set; }
        public string BusinessEntity { get; set; }
        public int Columns { get; set; }
        public int Rows { get; set; }
        public StyleValue RowGaps { get; set; }
        public StyleValue ColumnsGap { get; set; }
        public List<GridBaseItem> LayoutItems { get; set; } = new();

        /// <summary>
        /// Columns 3 gives "repeat(3, 1fr)", three equal widths; rows use auto, so each row fits
        /// its content.
        /// </summary>
        public string GetColumnGridTemplate() => $"repeat({Columns}, 1fr)";

        public string GetRowGridTemplate() => $"repeat({Rows}, auto)";
    }
}
