namespace Silver.Models
{
    /// <summary>
    /// A CSS length: a number and its unit.
    /// </summary>
    public class StyleValue
    {
        public double Value { get; set; }
        public string Unit { get; set; } = "px";
    }
}
