namespace Silver.Models.Actions
{
    /// <summary>
    /// A named value that an action's templates can read, such as the record as "Local:Entity".
    /// </summary>
    public class ActionVariable
    {
        public ActionVariable(BaseAction action, string name, object value, ActionVariableTypes type)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public enum ActionVariableTypes
    {
        BusinessEntityData
    }
}
