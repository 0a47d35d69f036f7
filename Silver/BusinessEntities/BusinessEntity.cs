namespace Silver.BusinessEntities
{
    /// <summary>
    /// A record with one property per mapping of its data configuration.
    /// </summary>
    public class BusinessEntity : IBusinessEntity
    {
        public BusinessEntity(BusinessEntityDataConfiguration configuration, EditModes editMode)
        {
            Configuration = configuration;
            EditMode = editMode;
            // Each record gets its own copy of the mappings, so a change to one record's mapping (a copy action's
            // input rules) leaves the solution's configuration as it is.
            Properties = configuration.Properties.Select(mapping => new BusinessEntityProperty(mapping.Copy())).ToList();
        }

        public BusinessEntityDataConfiguration Configuration { get; }
        public List<BusinessEntityProperty> Properties { get; }
        public EditModes EditMode { get; set; }

        public BusinessEntityProperty KeyProperty => Property(Configuration.KeyProperty);

        public string EntityIdentifier => KeyProperty?.ValueToString ?? "";

        public string DisplayText => string.IsNullOrEmpty(Configuration.DisplayProperty)
            ? EntityIdentifier
            : Property(Configuration.DisplayProperty)?.ValueToString ?? EntityIdentifier;

        public BusinessEntityProperty? Property(string name)
            => Properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
