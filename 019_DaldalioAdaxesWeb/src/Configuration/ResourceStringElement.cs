/*
 * Holds text to display, given either directly in the string attribute or through a resource key.
 * Both attributes are optional, so either may be missing.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class ResourceStringElement : ConfigurationElement
    {
        /// <summary>
        /// A hardcoded string to display.
        /// </summary>
        [ConfigurationProperty("string", IsRequired = false)]
        public string String
        {
            get { return (string)this["string"]; }
            set { this["string"] = value; }
        }

        /// <summary>
        /// E.g., 'Resources.Strings, sResetSuccess'
        /// </summary>
        [ConfigurationProperty("resourceKey", IsRequired = false)]
        public string ResourceKey
        {
            // The key names a resource string to look up, in the form shown in the summary above.
            get { return (string)this["resourceKey"]; }
            set { this["resourceKey"] = value; }
        }
    }
}
