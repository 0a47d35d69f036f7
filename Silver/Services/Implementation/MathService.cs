/*
 * Evaluates an expression string with DataTable.Compute and wraps the outcome in a
 * SilverActionResult: Success with the computed value, or Failed carrying nothing or the exception
 * message.
 */
using System.Data;
using Silver.Core;

namespace Silver.Services.Implementation
{
    /// <summary>
    /// Computes expressions with DataTable.Compute; an expression it cannot compute fails without throwing.
    /// </summary>
    public class MathService : IMathService
    {
        public SilverActionResult CalculateExpression(string expression)
        {
            try
            {
                // An empty table with a null filter leaves only literals and operators to compute,
                // so "2*3+1" gives 7.
                var result = new DataTable().Compute(expression, null);
                // A null or DBNull result is a failure, so callers can fall back to the raw text.
                if (result == null || result is DBNull)
                {
                    return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.Failed };
                }
                return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.Success, ResultObject = result };
            }
            catch (Exception e)
            {
                // Bad syntax or unknown names end here, with the message kept as ResultObject.
                return new SilverActionResult { Result = SilverActionResult.SilverActionsResults.Failed, ResultObject = e.Message };
            }
        }
    }
}
