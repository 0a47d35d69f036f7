using Silver.BusinessEntities;
using Silver.Utilities;

namespace Silver.BusinessControllers
{
    /// <summary>
    /// A controller with its main entity; it makes new records of its entities.
    /// </summary>
    public class SilverBusinessController
    {
        public BusinessControllerConfiguration Configuration { get; set; }
        public SilverBusinessEntity MainBusinessEntity { get; set; }
        public string Name => Configuration.Name;

        /// <summary>
        /// True when the method exists and its condition property is empty or true on the record.
        /// </summary>
        public bool PreValidateExtendedMethod(SilverBusinessEntity sbe, string name)
        {
            var method = Configuration.ExtendedMethods.FirstOrDefault(m => m.Name == name);
            if (method == null)
            {
                return false;
            }
            var condition = method.Configuration?.Condition;
            return string.IsNullOrEmpty(condition) || BooleanValue.IsTrue(sbe.Data.Property(condition)?.Value);
        }

        public SilverBusinessEntity InstantiateSilverBusinessEntity(BusinessEntityConfiguration configuration)
            => new() { Configuration = configuration, Data = InstantiateBusinessEntity(configuration.Data, true) };

        public IBusinessEntity InstantiateBusinessEntity(BusinessEntityDataConfiguration configuration, bool isNew)
            => new BusinessEntity(configuration, isNew ? EditModes.AddNew : EditModes.Update);
    }
}
