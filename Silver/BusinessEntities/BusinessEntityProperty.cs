/*
 * Holds the value of one mapped property of a record. Required, ReadOnly and HideFromUI are copied
 * from the mapping once, so later changes on this property do not reach the mapping. Setting Value
 * notifies OnValueChange only on a real change. ValueToString and UIValue turn the value into
 * culture-independent text for display, and IsVisible filters properties by hidden flag, required
 * filter and priority level.
 */
using System.Globalization;

namespace Silver.BusinessEntities
{
    /// <summary>
    /// The value of one mapped property of a record, with its lookup text and UI state.
    /// </summary>
    public class BusinessEntityProperty
    {
        private object? value;

        public BusinessEntityProperty(PropertyMapping mapping)
        {
            Mapping = mapping;
            Required = mapping.Input.Required;
            ReadOnly = mapping.Input.ReadOnly;
            HideFromUI = mapping.HideFromUI;
        }

        public event Action OnValueChange;

        public PropertyMapping Mapping { get; }
        public BusinessEntityProperty Base => this;
        public string Name => Mapping.PropertyName;
        public string MappingPropertyName => Mapping.PropertyName;
        public string BaseMappingBaseEntityPropertyName => Mapping.PropertyName;
        public bool Required { get; set; }
        public bool ReadOnly { get; set; }
        public bool HideFromUI { get; set; }
        public object? LookUpValue { get; set; }
        /// <summary>
        /// Lookup text wins; otherwise a DateTime is shown as its formatted string, and any other
        /// value is returned as is.
        /// </summary>
        public object? UIValue => LookUpValue ?? (Value is DateTime ? ValueToString : Value);

        public object? Value
        {
            get => value;
            set
            {
                // The static Equals treats two nulls as equal and compares boxed values by value.
                // Boxed int 5 and int 5 count as no change, but int 5 and long 5 differ and raise
                // the event.
                if (Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                OnValueChange?.Invoke();
            }
        }

        /// <summary>
        /// A DateTime keeps its time only when DataType is exactly "datetime", since the match is
        /// case-sensitive. Other values use the invariant culture, so 1.5 always gives "1.5".
        /// </summary>
        public string ValueToString => Value switch
        {
            null => "",
            DateTime date when Mapping.DataType == "datetime" => date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
            DateTime date => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            _ => Convert.ToString(Value, CultureInfo.InvariantCulture) ?? ""
        };

        /// <summary>
        /// Hidden properties are not shown; with requiredOnly only required ones are; and only those whose
        /// priority is within the given level.
        /// </summary>
        public bool IsVisible(IBusinessEntity be, int periority, bool requiredOnly)
        {
            if (HideFromUI)
            {
                return false;
            }
            if (requiredOnly && !Required)
            {
                return false;
            }
            // With the default priority of 1, a property is shown at level 1 and above; a
            // Periority of 3 is hidden until the level reaches 3.
            return Mapping.Periority <= periority;
        }
    }
}
