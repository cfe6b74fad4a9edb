/*
 * Resolves a nullable flag to a bool: null yields defaultValue and a set value is returned as is,
 * so GetValue(null, true) gives true.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    internal static class NullableTypeHelper
    {
        public static bool GetValue(bool? value, bool defaultValue)
        {
            if (defaultValue)
            {
                return value.HasValue == false || value.Value;
            }

            return value.HasValue && value.Value;
        }
    }
}
