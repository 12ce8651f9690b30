/*
 * Picks the attribute name for a parameter-to-attribute rule, falling back to a cleaned parameter
 * name.
 */
using Ixvero.RevitPrinter.PilotApp.ParametersSettings;
using System.Text.RegularExpressions;

namespace Ixvero.RevitPrinter.PilotApp.Extensions
{
    public static class RuleExtensions
    {
        public static string CheckAttrName(this ParamToAttrRule rule)
        {
            // A blank AttrName triggers the fallback, which keeps only ASCII letters, digits, '_'
            // and '#'. For example, "Sheet No." becomes "SheetNo".
            return string.IsNullOrWhiteSpace(rule.AttrName) ?
                Regex.Replace(rule.ParamName, @"[^a-zA-Z\d_#]*", "") : 
                rule.AttrName;
        }
    }
}
