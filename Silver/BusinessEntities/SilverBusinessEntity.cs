namespace Silver.BusinessEntities
{
    /// <summary>
    /// A record together with the configuration of its entity.
    /// </summary>
    public class SilverBusinessEntity
    {
        public IBusinessEntity Data { get; set; }
        public BusinessEntityConfiguration Configuration { get; set; }
        public string Name => Configuration.UiName;
        public BusinessEntityConfigurationMapping ConfigurationMapping => Configuration.ConfigurationMapping;
    }
}
