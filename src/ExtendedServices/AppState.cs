namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// Holds the chosen form view; there are no translations, so Translate returns the text.
    /// </summary>
    public class AppState : IAppState
    {
        public FormViewMode FormView { get; private set; } = FormViewMode.FormView;

        public event Action OnChange;

        public Task SetCompactView(FormViewMode mode)
        {
            FormView = mode;
            OnChange?.Invoke();
            return Task.CompletedTask;
        }

        public string Translate(string text) => text;
    }
}
