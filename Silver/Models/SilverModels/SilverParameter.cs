namespace Silver.Models.SilverModels
{
    /// <summary>
    /// A configured value; a String parameter is a template.
    /// </summary>
    public class SilverParameter
    {
        public string? Value { get; set; }
        public SilverParameterType ParameterType { get; set; }
    }

    public enum SilverParameterType
    {
        String
    }
}
