/*
 * Edits a range held in two properties with a start slider and an end slider, both bounded by the
 * start property's MinValue and MaxValue, or by 0 and 100. OnChange parses the slider value and,
 * when the other side has a value, holds the start at or below the end and the end at or above the
 * start. It then rounds for int properties and writes through SbeEditState.UpdateItem.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Silver.BusinessEntities;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    /// <summary>
    /// A start and an end slider over the property's range, writing into the property and its range end property;
    /// the start never passes the end.
    /// </summary>
    public partial class SilverSliderRange : SbepInputBase
    {
        [Parameter]
        public BusinessEntityProperty EndRangeSbep { get; set; }

        private double Min => Sbep.Mapping.Input.MinValue is double min ? min : 0;
        private double Max => Sbep.Mapping.Input.MaxValue is double max ? max : 100;
        private string Step => Sbep.Mapping.DataType == "int" ? "1" : "any";

        private double Position(BusinessEntityProperty? sbep) =>
            double.TryParse(sbep?.ValueToString, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : Min;

        private static string Format(double value) => value.ToString(CultureInfo.InvariantCulture);

        private void OnChange(BusinessEntityProperty sbep, ChangeEventArgs e)
        {
            if (sbep == null || !double.TryParse(e.Value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
            {
                return;
            }
            var other = sbep == Sbep ? EndRangeSbep : Sbep;
            if (other?.Value != null)
            {
                // Moving the start to 80 with the end at 60 stores 60, and moving the end to 10
                // with the start at 30 stores 30.
                v = sbep == Sbep ? Math.Min(v, Position(other)) : Math.Max(v, Position(other));
            }
            // Math.Round rounds halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
            object value = sbep.Mapping.DataType == "int" ? (object)(int)Math.Round(v) : v;
            SbeEditState.UpdateItem(sbep.BaseMappingBaseEntityPropertyName, value);
        }
    }
}
