namespace Silver.Models.Actions
{
    /// <summary>
    /// Values returned by a method, by name.
    /// </summary>
    public class ReturnAction : BaseAction
    {
        public Dictionary<string, object?> Values { get; set; } = new();
    }
}
