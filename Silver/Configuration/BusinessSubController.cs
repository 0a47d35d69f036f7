namespace Silver.Configuration
{
    /// <summary>
    /// Records of controller ControllerName whose ForeignKeyProperty holds the main record's key.
    /// </summary>
    public class BusinessSubController
    {
        public string Id { get; set; }
        public string UiName { get; set; }
        public string ControllerName { get; set; }
        public string ForeignKeyProperty { get; set; }
    }
}
