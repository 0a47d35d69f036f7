namespace Silver.BusinessEntities
{
    /// <summary>
    /// One record: its properties by mapping, its key and its mode.
    /// </summary>
    public interface IBusinessEntity
    {
        string DisplayText { get; }
        List<BusinessEntityProperty> Properties { get; }
        BusinessEntityProperty? Property(string name);
        BusinessEntityProperty KeyProperty { get; }
        EditModes EditMode { get; set; }
        string EntityIdentifier { get; }
        BusinessEntityDataConfiguration Configuration { get; }
    }
}
