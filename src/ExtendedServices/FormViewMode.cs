namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// The form's three views; each has a second name used by the form.
    /// </summary>
    public enum FormViewMode
    {
        FormView,
        TableView,
        CompactTableView,
        List = FormView,
        Table = TableView,
        Compact = CompactTableView
    }
}
