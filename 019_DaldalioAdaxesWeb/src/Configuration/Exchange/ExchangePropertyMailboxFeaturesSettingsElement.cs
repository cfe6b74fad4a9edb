/*
 * Nests three setting groups under one mailbox-features element: policies, features and the mail
 * flow element, which itself nests further size and delivery elements. A child omitted from the
 * config still comes back from its getter as an empty element built by System.Configuration, so
 * that child's own boolean defaults apply.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyMailboxFeaturesSettingsElement : ConfigurationElement
    {
        [ConfigurationProperty("policies")]
        public ExchangePropertyPoliciesSettingsElement Policies
        {
            get
            {
                return (ExchangePropertyPoliciesSettingsElement)this["policies"];
            }
            set
            {
                this["policies"] = value;
            }
        }

        [ConfigurationProperty("features")]
        public ExchangePropertyFeaturesSettingsElement Features
        {
            get
            {
                return (ExchangePropertyFeaturesSettingsElement)this["features"];
            }
            set
            {
                this["features"] = value;
            }
        }

        /// <summary>
        /// Link to the next nesting level, defined in the mail flow settings element.
        /// </summary>
        [ConfigurationProperty("mailFlowSettings")]
        public ExchangePropertyMailFlowSettingsElement MailFlowSettings
        {
            get
            {
                return (ExchangePropertyMailFlowSettingsElement)this["mailFlowSettings"];
            }
            set
            {
                this["mailFlowSettings"] = value;
            }
        }
    }
}
