/*
 * Renders and edits one property value, converting between the stored value and the text of an
 * HTML input. Text shows either the stored value, with dates formatted for date and datetime-local
 * inputs, or the raw text of an entry that failed to parse. OnTextChange parses the entry by data
 * type and range, and writes it through SbeEditState.UpdateItem only when it fits. A failed entry
 * stays pending until it is corrected, the edit mode changes, or the component gets another
 * property. Validate reports a pending type error before a missing required value.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Silver.BusinessEntities;
using Silver.Utilities;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    /// <summary>
    /// The input of one property, chosen by its data type and control: text, number, boolean, date, password or HTML.
    /// </summary>
    public partial class SilverInput : SbepInputBase
    {
        [Inject]
        IAppState appState { get; set; }

        /// <summary>
        /// Holds text the user typed that did not parse; while it is set it is shown in place of
        /// the stored value, so the entry is not lost.
        /// </summary>
        private string? rawText;
        private string? typeError;
        /// <summary>
        /// The property instance the pending state belongs to; a different instance means the
        /// pending text no longer applies.
        /// </summary>
        private BusinessEntityProperty? shownSbep;

        private string DataType => Sbep.Mapping.DataType;
        private string LabelText => Sbep.Mapping.Label.LabelText;
        private bool IsBoolean => DataType == "bool" || Sbep.Mapping.Base.TreatAsBoolean;
        private bool IsChecked => BooleanValue.IsTrue(Sbep.Value);
        private string InputCss => Invalid ? "form-control is-invalid" : "form-control";
        private string Placeholder => appState.Translate(Sbep.Mapping.Input.EntryHelper ?? "");
        private string? Step => DataType == "int" ? "1" : DataType == "float" ? "any" : null;

        private string InputType => DataType switch
        {
            "int" or "float" => "number",
            "date" => "date",
            "datetime" => "datetime-local",
            _ => Sbep.Mapping.Input.TextBoxPassword ? "password" : "text"
        };

        private string Text
        {
            get
            {
                if (rawText != null) return rawText;
                // Date inputs need the invariant formats yyyy-MM-dd and yyyy-MM-ddTHH:mm; a stored
                // string is parsed first, and a value that does not parse is shown as it is.
                if (DataType is "date" or "datetime" && Sbep.Value != null)
                {
                    var date = Sbep.Value is DateTime d ? d : DateTime.TryParse(Sbep.ValueToString, CultureInfo.InvariantCulture, out var p) ? p : (DateTime?)null;
                    if (date != null) return date.Value.ToString(DataType == "date" ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture);
                }
                return Sbep.ValueToString;
            }
        }

        /// <summary>
        /// Produces the min or max attribute only for numeric types and only when the limit is a
        /// double; for example, 2.5 becomes "2.5" whatever the current culture.
        /// </summary>
        private string? Bound(object? limit) => DataType is "int" or "float" && limit is double d ? d.ToString(CultureInfo.InvariantCulture) : null;

        protected override void OnParametersSet()
        {
            // ReferenceEquals ignores any equality override, so only a new property object clears
            // the pending text.
            if (!ReferenceEquals(shownSbep, Sbep))
            {
                shownSbep = Sbep;
                ClearPending();
            }
        }

        protected override void OnEditModeChange()
        {
            // Pending text is dropped before the base clears Invalid and redraws, so the input
            // shows the stored value again.
            ClearPending();
            base.OnEditModeChange();
        }

        private void ClearPending()
        {
            rawText = null;
            typeError = null;
            Invalid = false;
        }

        private void OnCheckedChange(ChangeEventArgs e)
        {
            var isChecked = e.Value is bool b ? b : bool.TryParse(e.Value?.ToString(), out var p) && p;
            // A boolean stored as int gets 1 or 0; every other boolean property gets true or
            // false.
            object value = Sbep.Mapping.Base.TreatAsBoolean && DataType == "int" ? (isChecked ? 1 : 0) : isChecked;
            Invalid = false;
            SbeEditState.UpdateItem(Sbep.BaseMappingBaseEntityPropertyName, value);
        }

        private void OnTextChange(ChangeEventArgs e)
        {
            var text = e.Value?.ToString() ?? "";
            var error = Parse(text, out var value);
            if (error != null)
            {
                // The store is not updated, so the record keeps its last valid value while the
                // input shows the rejected text.
                rawText = text;
                typeError = error;
                Invalid = true;
                ValidationError = error;
                return;
            }
            ClearPending();
            SbeEditState.UpdateItem(Sbep.BaseMappingBaseEntityPropertyName, value);
        }

        /// <summary>
        /// Converts the entered text to the property's type; returns the message when it does not fit.
        /// </summary>
        private string? Parse(string text, out object? value)
        {
            value = null;
            // Empty text gives a null value with no error, so clearing the input clears the
            // property.
            if (text.Length == 0) return null;
            switch (DataType)
            {
                case "int":
                    // "12.5" fails for int and reports the number message; a parsed number then
                    // goes through RangeError, so -3 against a MinValue of 0 reports "must be at
                    // least 0".
                    if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return $"{LabelText} must be a number";
                    value = i;
                    return RangeError(i);
                case "float":
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) return $"{LabelText} must be a number";
                    value = f;
                    return RangeError(f);
                case "date":
                case "datetime":
                    if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, out var date)) return $"{LabelText} must be a date";
                    value = date;
                    return null;
                default:
                    value = text;
                    return null;
            }
        }

        private string? RangeError(double number)
        {
            if (Sbep.Mapping.Input.MinValue is double min && number < min) return $"{LabelText} must be at least {min.ToString(CultureInfo.InvariantCulture)}";
            if (Sbep.Mapping.Input.MaxValue is double max && number > max) return $"{LabelText} must be at most {max.ToString(CultureInfo.InvariantCulture)}";
            return null;
        }

        public bool Validate()
        {
            var valid = true;
            // A pending type error is reported first, since the stored value it left behind may
            // look valid.
            if (typeError != null)
            {
                valid = false;
                ValidationError = typeError;
            }
            else if (Sbep.Required && SbeEditState.IsVisible(Sbep) && string.IsNullOrEmpty(Sbep.Value?.ToString()))
            {
                valid = false;
                ValidationError = $"{LabelText} is Required!";
            }

            Invalid = !valid;
            InvokeAsync(StateHasChanged);
            return valid;
        }
    }
}
