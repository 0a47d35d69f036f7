using System.Globalization;
using Silver.Models;

namespace Silver.Utilities
{
    public static class StyleValueExtensions
    {
        /// <summary>
        /// CSS text of a style value, such as "8px"; empty for null.
        /// </summary>
        public static string GetStyleValueString(this StyleValue? styleValue)
            => styleValue == null ? "" : styleValue.Value.ToString(CultureInfo.InvariantCulture) + styleValue.Unit;
    }
}
