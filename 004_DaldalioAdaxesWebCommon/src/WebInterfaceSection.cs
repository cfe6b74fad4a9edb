/*
 * Configuration section that holds the web interface's settings, read from the app configuration
 * under SectionName.
 */
using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common
{
    public class WebInterfaceSection : AppConfigurationSection
    {
        public const string SectionName = "adaxes.web.ui";

        public static WebInterfaceSection ReadOnlyInstance
        {
            get
            {
                // Calls ConfigurationManager.GetSection on each access. The result is null when
                // the configuration has no such section, and ErrorUtils handles that case by
                // falling back to Default mode.
                return (WebInterfaceSection)ConfigurationManager.GetSection(SectionName);
            }
        }

        [ConfigurationProperty("adaxesConfigurationSetId")]
        public string ConfigurationSetId
        {
            get
            {
                // A missing or empty attribute yields Guid.Empty as a string, so callers never get
                // null here.
                var value = (string)this["adaxesConfigurationSetId"];
                if (String.IsNullOrEmpty(value))
                    return Guid.Empty.ToString(String.Empty, System.Globalization.CultureInfo.InvariantCulture);

                return value;
            }
            set { this["adaxesConfigurationSetId"] = value; }
        }

        [ConfigurationProperty("lookupServiceDomainName")]
        public string LookupServiceDomainName
        {
            get { return (string)this["lookupServiceDomainName"]; }
            set { this["lookupServiceDomainName"] = value; }
        }
        /// <summary>
        /// Without a mode attribute, the value is WebInterfaceApplicationMode.Default.
        /// </summary>
        [ConfigurationProperty("mode", DefaultValue = WebInterfaceApplicationMode.Default)]
        public WebInterfaceApplicationMode Mode
        {
            get { return (WebInterfaceApplicationMode)this["mode"]; }
            set { this["mode"] = value; }
        }
    }
}
