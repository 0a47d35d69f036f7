/*
 * Substitutes typed placeholders in template strings. Each public overload resolves a single
 * placeholder kind and leaves other kinds as literal text, so one template can pass through
 * several overloads in turn. All overloads share one regex and Replace, which matches every
 * placeholder but hands only those of the requested source to the resolver.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Silver.BusinessEntities;
using Silver.Models.Actions;
using Silver.Models.SilverModels;

namespace Silver.Services.Implementation
{
    /// <summary>
    /// Replaces {BusinessEntityProperty:Name}, {Local:Var.Name} and {Return:Name} placeholders; other text stays.
    /// </summary>
    public partial class ValueEvaluatorService : IValueEvaluatorService
    {
        /// <summary>
        /// Group 1 is the source and group 2 the name, which may hold anything except braces, so
        /// nested braces never match.
        /// </summary>
        [GeneratedRegex(@"\{(BusinessEntityProperty|Local|Return):([^{}]+)\}")]
        private static partial Regex Placeholder();

        public string GetParameterValue(string value, IBusinessEntity businessEntity)
            => Replace(value, "BusinessEntityProperty", name => PropertyText(businessEntity, name));

        public string GetParameterValue(SilverParameter parameter, IBusinessEntity businessEntity)
            => GetParameterValue(parameter.Value, businessEntity);

        /// <summary>
        /// A missing name or null Values gives empty text; values are formatted with the invariant
        /// culture, so 1.5 becomes "1.5" in every locale.
        /// </summary>
        public string GetParameterValue(string value, ReturnAction returnAction)
            => Replace(value, "Return", name => returnAction.Values != null && returnAction.Values.TryGetValue(name, out var v)
                ? Convert.ToString(v, CultureInfo.InvariantCulture) ?? ""
                : "");

        /// <summary>
        /// {Local:Entity.Name} is property Name of the record held by the local variable "Local:Entity".
        /// </summary>
        public string GetParameterValue(string value, BaseAction action)
            => Replace(value, "Local", path =>
            {
                // Splits at the first dot: "Entity.Name" looks up variable "Local:Entity" and
                // property "Name"; a path without a dot resolves to empty text.
                var dot = path.IndexOf('.');
                if (dot < 0)
                {
                    return "";
                }
                var variable = action.LocalVariables.FirstOrDefault(v => v.Name == "Local:" + path[..dot]);
                return PropertyText(variable?.Value as IBusinessEntity, path[(dot + 1)..]);
            });

        /// <summary>
        /// A null entity or unknown property yields empty text, so the placeholder is removed
        /// rather than kept.
        /// </summary>
        private static string PropertyText(IBusinessEntity? businessEntity, string name)
            => businessEntity?.Property(name)?.ValueToString ?? "";

        private static string Replace(string value, string source, Func<string, string> resolve)
        {
            // Null or empty templates come back as they are, so null input returns null.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // With source "Return", "{Return:Total} for {Local:E.Name}" replaces only the first
            // placeholder and keeps the second verbatim.
            return Placeholder().Replace(value, m => m.Groups[1].Value == source ? resolve(m.Groups[2].Value) : m.Value);
        }
    }
}
