namespace Silver.Models.Actions
{
    /// <summary>
    /// Writes the evaluated Value (computed when it is arithmetic) into the record's property.
    /// </summary>
    public class SetPropertyAction : BaseAction
    {
        public string PropertyName { get; set; }
        public string Value { get; set; }
    }
}
