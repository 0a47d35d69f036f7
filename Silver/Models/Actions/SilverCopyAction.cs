namespace Silver.Models.Actions
{
    /// <summary>
    /// Copies a record into a new record of another controller through its transformations.
    /// </summary>
    public class SilverCopyAction
    {
        public string Name { get; set; }
        public string UiName { get; set; }
        public string TargetBusinessControllerName { get; set; }
        public List<CopyTransformation> Transformations { get; set; } = new();
    }

    /// <summary>
    /// One property copied into a target property.
    /// </summary>
    public class CopyTransformation
    {
        public string PropertyName { get; set; }
        public string TargetProperty { get; set; }
        public string UserInput { get; set; }
    }
}
