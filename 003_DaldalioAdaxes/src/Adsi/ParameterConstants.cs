/*
 * Holds string prefixes for parameter names and for predefined value identifiers.
 */
namespace Daldalio.Adaxes.Adsi
{
    public static class ParameterConstants
    {
        public const string Prefix = "param-";
        public const string PredefinedValueIdPrefix = "ADAXESVALUEID:";
    }
}
