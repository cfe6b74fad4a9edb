/*
 * Configuration element with two bool switches for email addresses: whether they are enabled and
 * whether automatic update based on policy is enabled.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyEmailAddressesElement : ConfigurationElement
    {
        /// <summary>
        /// Both attributes default to true when they are absent from configuration.
        /// </summary>
        [ConfigurationProperty("emailAddressesEnabled", DefaultValue = true)]
        public bool EmailAddressesEnabled
        {
            get { return (bool)base["emailAddressesEnabled"]; }
            set { base["emailAddressesEnabled"] = value; }
        }

        [ConfigurationProperty("autoUpdateBasedOnPolicyEnabled", DefaultValue = true)]
        public bool AutoUpdateBasedOnPolicyEnabled
        {
            get { return (bool)base["autoUpdateBasedOnPolicyEnabled"]; }
            set { base["autoUpdateBasedOnPolicyEnabled"] = value; }
        }
    }
}
