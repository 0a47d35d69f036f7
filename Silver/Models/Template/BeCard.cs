namespace Silver.Models.Template
{
    /// <summary>
    /// A card: an HTML template with {BusinessEntityProperty:Name} placeholders and its buttons.
    /// </summary>
    public class BeCard
    {
        public Guid ControlId { get; set; }
        public string Name { get; set; }
        public string Template { get; set; }
        public List<CardButton> Buttons { get; set; } = new();
    }

    /// <summary>
    /// A button of a card; Mode names a BeViewButtonMode.
    /// </summary>
    public class CardButton
    {
        public string Text { get; set; }
        public string Mode { get; set; }

        public BeViewButtonMode GetButtonMode() => Enum.Parse<BeViewButtonMode>(Mode, true);

        public enum BeViewButtonMode
        {
            Edit,
            Cancel,
            Delete,
            Copy,
            SaveAndCopy,
            SaveAndNew,
            RestoreFromDelete,
            Save,
            GoToMainPageOnSave,
            SaveAndNewCopy,
            DraftCopy
        }
    }

    /// <summary>
    /// A property placed on a card.
    /// </summary>
    public class BepCard
    {
        public string PropertyName { get; set; }
    }
}
