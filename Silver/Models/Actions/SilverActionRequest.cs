namespace Silver.Models.Actions
{
    /// <summary>
    /// Named objects passed with a request to the user interface.
    /// </summary>
    public class SilverActionRequest
    {
        public Dictionary<string, object> Parameters { get; set; } = new();
    }
}
