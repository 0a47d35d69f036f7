using System.Text.Json.Serialization;

namespace Silver.Models.Actions
{
    /// <summary>
    /// Asks the user for values; on OK each field's value goes into the record's property of that name.
    /// </summary>
    public class InputAction : BaseAction
    {
        public string Title { get; set; }
        public List<ActionInputField> Fields { get; set; } = new();
    }

    /// <summary>
    /// One field of an input step.
    /// </summary>
    public class ActionInputField
    {
        public string PropertyName { get; set; }
        public string Label { get; set; }

        [JsonIgnore]
        public string? Value { get; set; }
    }
}
