/*
 * Groups three nested configuration elements for mail flow: delivery options, message size
 * restrictions and message delivery restrictions. Each property reads and writes its child through
 * the base indexer, keyed by the same name given in its ConfigurationProperty attribute, so
 * renaming one string without the other breaks the lookup.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyMailFlowSettingsElement : ConfigurationElement
    {
        [ConfigurationProperty("deliveryOptions")]
        public ExchangePropertyDeliveryOptionsElement DeliveryOptions
        {
            get
            {
                return (ExchangePropertyDeliveryOptionsElement)this["deliveryOptions"];
            }
            set
            {
                this["deliveryOptions"] = value;
            }
        }

        [ConfigurationProperty("messageSizeRestrictions")]
        public ExchangePropertyMessageSizeRestrictionsElement MessageSizeRestrictions
        {
            get
            {
                return (ExchangePropertyMessageSizeRestrictionsElement)this["messageSizeRestrictions"];
            }
            set
            {
                this["messageSizeRestrictions"] = value;
            }
        }

        /// <summary>
        /// The XML name says restrictions while the type is the delivery management element; the
        /// property name follows the XML name.
        /// </summary>
        [ConfigurationProperty("messageDeliveryRestrictions")]
        public ExchangePropertyDeliveryManagementElement MessageDeliveryRestrictions
        {
            get
            {
                return (ExchangePropertyDeliveryManagementElement)this["messageDeliveryRestrictions"];
            }
            set
            {
                this["messageDeliveryRestrictions"] = value;
            }
        }
    }
}
