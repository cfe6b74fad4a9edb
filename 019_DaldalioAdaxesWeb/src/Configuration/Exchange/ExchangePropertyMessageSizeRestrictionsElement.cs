/*
 * Carries two boolean switches, one for the maximum receiving message size and one for the maximum
 * sending message size; both default to true, so each is on unless the config sets it to false.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyMessageSizeRestrictionsElement : ConfigurationElement
    {
        [ConfigurationProperty("maxReceivingMessageSizeEnabled", DefaultValue = true)]
        public bool MaxReceivingMessageSizeEnabled
        {
            get
            {
                return (bool)this["maxReceivingMessageSizeEnabled"];
            }
            set
            {
                this["maxReceivingMessageSizeEnabled"] = value;
            }
        }

        /// <summary>
        /// Independent of the receiving switch; turning one off leaves the other as configured.
        /// </summary>
        [ConfigurationProperty("maxSendingMessageSizeEnabled", DefaultValue = true)]
        public bool MaxSendingMessageSizeEnabled
        {
            get
            {
                return (bool)this["maxSendingMessageSizeEnabled"];
            }
            set
            {
                this["maxSendingMessageSizeEnabled"] = value;
            }
        }
    }
}
