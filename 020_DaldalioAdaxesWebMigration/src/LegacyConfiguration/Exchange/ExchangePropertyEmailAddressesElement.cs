/*
 * Holds two boolean attributes for email addresses: whether the address list is enabled and
 * whether policy-based automatic updating is enabled, both defaulting to true.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
    public class ExchangePropertyEmailAddressesElement : ConfigurationElement
    {
        [ConfigurationProperty("emailAddressesEnabled", DefaultValue = true)]
        public bool EmailAddressesEnabled
        {
            get
            {
                return (bool)this["emailAddressesEnabled"];
            }
            set
            {
                this["emailAddressesEnabled"] = value;
            }
        }

        /// <summary>
        /// Each getter reads through the base indexer, so an attribute absent from the XML yields
        /// the declared default of true rather than false.
        /// </summary>
        [ConfigurationProperty("autoUpdateBasedOnPolicyEnabled", DefaultValue = true)]
        public bool AutoUpdateBasedOnPolicyEnabled
        {
            get
            {
                return (bool)this["autoUpdateBasedOnPolicyEnabled"];
            }
            set
            {
                this["autoUpdateBasedOnPolicyEnabled"] = value;
            }
        }
    }
}
