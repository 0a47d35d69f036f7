using Silver.Core;

namespace Silver.Services
{
    /// <summary>
    /// Computes arithmetic and comparison expressions.
    /// </summary>
    public interface IMathService
    {
        SilverActionResult CalculateExpression(string expression);
    }
}
