/*
 * Lower-case names of the built-in variables null, true and false.
 */
namespace Daldalio.Adaxes.Directory.Criteria.PSExpressionParser
{
    internal static class SpecialVariables
    {
        internal const string Null = "null";
        internal const string True = "true";
        internal const string False = "false";
    }
}
