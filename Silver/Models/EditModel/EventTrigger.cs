namespace Silver.Models.EditModel
{
    /// <summary>
    /// A change of property SubscriberName writes DynamicValue (a template, when ValueType is "dynamic") into property TargetName.
    /// </summary>
    public class EventTrigger
    {
        public string SubscriberName { get; set; }
        public string TargetName { get; set; }
        public string ValueType { get; set; }
        public string DynamicValue { get; set; }
    }
}
