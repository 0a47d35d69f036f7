namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// Per-user view settings shared by the components of one circuit.
    /// </summary>
    public interface IAppState
    {
        FormViewMode FormView { get; }
        event Action OnChange;
        Task SetCompactView(FormViewMode mode);
        string Translate(string text);
    }
}
