namespace Silver.Models.Actions
{
    /// <summary>
    /// A named method of the solution; each return value is a template evaluated on the record, computed when arithmetic.
    /// </summary>
    public class SolutionMethod
    {
        public string Name { get; set; }
        public Dictionary<string, string> Returns { get; set; } = new();
    }
}
