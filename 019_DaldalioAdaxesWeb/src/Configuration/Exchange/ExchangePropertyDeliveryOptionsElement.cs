/*
 * Two switches for delivery options: the forwarding address and the recipient limits.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyDeliveryOptionsElement : ConfigurationElement
    {
        /// <summary>
        /// Each defaults to true, so an absent attribute keeps the option enabled and only an
        /// explicit false disables it.
        /// </summary>
        [ConfigurationProperty("forwardingAddressEnabled", DefaultValue = true)]
        public bool ForwardingAddressEnabled
        {
            get
            {
                return (bool)this["forwardingAddressEnabled"];
            }
            set
            {
                this["forwardingAddressEnabled"] = value;
            }
        }

        [ConfigurationProperty("recipientsLimitsEnabled", DefaultValue = true)]
        public bool RecipientsLimitsEnabled
        {
            get
            {
                return (bool)this["recipientsLimitsEnabled"];
            }
            set
            {
                this["recipientsLimitsEnabled"] = value;
            }
        }
    }
}
