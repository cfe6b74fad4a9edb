/*
 * Resolves display strings for configuration elements that carry either an explicit string or a
 * resource key, looking keys up through the resource retriever registered for a configuration
 * type. GetResourceString prefers the explicit string, and SetResourceString stores an explicit
 * string only when it differs from the resource text.
 */
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    internal static class ConfigurationResourceHelper
    {
        public static string GetResourceString(string type, string resourceKey)
        {
            string     result     = null;

            // This returns null, not an empty string, for an empty key or when no retriever exists
            // for the type, and the element overload passes that null through unchanged.
            if (!string.IsNullOrEmpty(resourceKey))
            {
                var resRetreiver = WebInterfaceConfigurationManager.Instance.GetResourceRetreiver(type);
                
                if (resRetreiver != null)
                {
                    result = resRetreiver.GetResource(resourceKey);
                }                 
            }
                      
            return result;
        }

        public static string GetResourceString(string configurationType, ResourceStringElement configElement)
        {
            if (configElement == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(configElement.String))
            {
                return configElement.String;
            }
            else if (!string.IsNullOrEmpty(configElement.ResourceKey))
            {
                return GetResourceString(configurationType, configElement.ResourceKey);
            }
            return string.Empty;
        }

        public static void SetResourceString(string configurationType, ResourceStringElement configElement, string newValue)
        {            
            // configElement is dereferenced here, so a null element throws NullReferenceException.
            string resString = GetResourceString(configurationType, configElement.ResourceKey);

            // Example: if the key resolves to "Unlock", setting "Unlock" clears String so the
            // resource text is used again, while "unlock" is stored because the match is ordinal.
            if (System.StringComparer.Ordinal.Equals(resString, newValue) && !string.IsNullOrEmpty(configElement.ResourceKey))
            {//value matches the resource, so no explicit string is stored
                configElement.String = null;
            }
            else
            {
                //store explicit string
                configElement.String = newValue;                
            }
        }
    }
}
