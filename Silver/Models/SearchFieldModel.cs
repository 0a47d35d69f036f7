namespace Silver.Models
{
    /// <summary>
    /// One condition of a record search: Operator is "EQ" (equal) or "ISNull" (null or empty).
    /// </summary>
    public class SearchFieldModel
    {
        public string PropertyName { get; set; }
        public string Operator { get; set; }
        public object? Value { get; set; }
    }
}
