using System.Globalization;

namespace Silver.Utilities
{
    /// <summary>
    /// Reads a stored or entered value as a boolean: true, "true", 1 or "1".
    /// </summary>
    public static class BooleanValue
    {
        public static bool IsTrue(object? value) => value switch
        {
            null => false,
            bool b => b,
            string s => s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase),
            IConvertible c => c.ToDouble(CultureInfo.InvariantCulture) != 0,
            _ => false
        };
    }
}
