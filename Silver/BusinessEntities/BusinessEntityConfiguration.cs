using Silver.Models.EditModel.BusinessEntity;

namespace Silver.BusinessEntities
{
    /// <summary>
    /// An entity of the solution: its names, reply mode, details layout and data configuration.
    /// </summary>
    public class BusinessEntityConfiguration
    {
        public string Name { get; set; }
        public string UiName { get; set; }
        public string BusinessEntityName { get; set; }
        public BusinessEntityBase Base { get; set; } = new();
        public BusinessEntityConfigurationMapping ConfigurationMapping { get; set; } = new();
        public BusinessEntityDataConfiguration Data { get; set; }
    }

    public class BusinessEntityBase
    {
        public ReplyModeConfiguration? ReplyModeConfiguration { get; set; }
    }

    /// <summary>
    /// DetailsPageLayout is the Id of the grid layout of the details page.
    /// </summary>
    public class BusinessEntityConfigurationMapping
    {
        public string? DetailsPageLayout { get; set; }
    }

    /// <summary>
    /// The table of an entity and its property mappings (each a column of TableName).
    /// </summary>
    public class BusinessEntityDataConfiguration
    {
        public string Name { get; set; }
        public string TableName { get; set; }
        public string KeyProperty { get; set; }
        public string DisplayProperty { get; set; }
        public string? CardTemplate { get; set; }
        public List<PropertyMapping> Properties { get; set; } = new();
    }
}
