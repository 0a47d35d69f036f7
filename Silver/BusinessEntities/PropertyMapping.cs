/*
 * Describes how one property is stored, labelled and entered, as read from JSON. Defaults fill
 * whatever the JSON leaves out. Base and InputControl are aliases kept out of JSON. Copy gives
 * each record its own mapping and input rules, while the label, barcode settings and lookup stay
 * shared with the original.
 */
using System.Text.Json.Serialization;
using Silver.Models;
using Silver.Utilities;

namespace Silver.BusinessEntities
{
    /// <summary>
    /// How one property is stored, labelled and entered.
    /// </summary>
    public class PropertyMapping
    {
        public string PropertyName { get; set; }
        public string DataType { get; set; }
        public string? DataStorage { get; set; }
        public string? DataStorageType { get; set; }
        public string? DataStorageMethod { get; set; }
        public string? DataStorageFileDirectory { get; set; }
        public string? StorageNamingEncryption { get; set; }
        public string? FileServerEndpoint { get; set; }
        public string? RangeEndProperty { get; set; }
        public int OrdinalPosition { get; set; }
        public bool HideFromUI { get; set; }
        public bool TreatAsBoolean { get; set; }
        /// <summary>
        /// Lower numbers show at lower visibility levels; compared in
        /// BusinessEntityProperty.IsVisible.
        /// </summary>
        public int Periority { get; set; } = 1;
        public PropertyLabel Label { get; set; } = new();
        public PropertyInput Input { get; set; } = new();

        /// <summary>
        /// Base returns this same object, so serializing it would recurse into the mapping again.
        /// </summary>
        [JsonIgnore]
        public PropertyMapping Base => this;

        /// <summary>
        /// Another name for Input, ignored so the input rules are not written twice.
        /// </summary>
        [JsonIgnore]
        public PropertyInput InputControl => Input;

        /// <summary>
        /// A copy whose own flags and input rules can change without touching this mapping.
        /// </summary>
        public PropertyMapping Copy()
        {
            var copy = (PropertyMapping)MemberwiseClone();
            // MemberwiseClone alone would share Input, so a change to one record's input rules
            // would reach every record; Label is still shared.
            copy.Input = Input.Copy();
            return copy;
        }
    }

    public class PropertyLabel
    {
        public string LabelText { get; set; }
        public string HeaderText { get; set; } = "";
        public string? Icon { get; set; }
        public string? ControlStyleAttribute { get; set; }
        public string? NavigationUrl { get; set; }
        public string? ViewType { get; set; }
        public string? TrueIcon { get; set; }
        public string? FalseIcon { get; set; }
        public BarcodeSettings BarcodeSettings { get; set; } = new();
    }

    public class BarcodeSettings
    {
        public StyleValue Height { get; set; }
        public StyleValue Witdh { get; set; }
        public string Color { get; set; }
        public string Type { get; set; }
        public bool ShowText { get; set; }
        public string? LogoUrl { get; set; }
    }

    public class PropertyInput
    {
        public string ControlType { get; set; } = "";
        public string? EntryHelper { get; set; }
        public int MaxFileSize { get; set; }
        public string? AllowedFileExtensions { get; set; }
        public bool TextBoxPassword { get; set; }
        /// <summary>
        /// These three default to true, so a mapping that omits them is shown on add and on update
        /// and stays editable.
        /// </summary>
        public bool EditableOnUpdate { get; set; } = true;
        public bool ShowOnAddNew { get; set; } = true;
        public bool ShowOnUpdate { get; set; } = true;
        public bool Required { get; set; }
        public bool ReadOnly { get; set; }

        [JsonConverter(typeof(NumberAsDoubleConverter))]
        public object? MinValue { get; set; }

        [JsonConverter(typeof(NumberAsDoubleConverter))]
        public object? MaxValue { get; set; }

        public LookUpConfiguration? LookUp { get; set; }
        public bool AllowDownload { get; set; }
        public bool ShowPreview { get; set; }
        public bool InlinePreview { get; set; }

        /// <summary>
        /// A shallow clone: the copy's own flags and limits are independent, but LookUp is the same
        /// object as the original's.
        /// </summary>
        public PropertyInput Copy() => (PropertyInput)MemberwiseClone();
    }
}
