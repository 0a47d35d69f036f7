using System.Text.Json.Serialization;

namespace Silver.Models.Actions
{
    /// <summary>
    /// Shows a message; Message and Title are the evaluated Text and Caption, set when the step runs.
    /// </summary>
    public class AlertAction : BaseAction
    {
        public string Text { get; set; }
        public string Caption { get; set; }
        public ButtonStyle ConfirmButtonStyle { get; set; } = new();

        [JsonIgnore]
        public Task<string> Message { get; set; }

        [JsonIgnore]
        public Task<string> Title { get; set; }
    }

    /// <summary>
    /// Asks the user to confirm; a discard ends the run.
    /// </summary>
    public class ConfirmAction : AlertAction
    {
        public ButtonStyle DiscardButtonStyle { get; set; } = new();
    }
}
