/*
 * Two switches for delivery management, covering which senders messages are accepted from and
 * which are rejected.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyDeliveryManagementElement : ConfigurationElement
    {
        /// <summary>
        /// Both default to true when their attribute is missing, so the file only needs entries
        /// that turn a switch off.
        /// </summary>
        [ConfigurationProperty("acceptMessagesFromEnabled", DefaultValue = true)]
        public bool AcceptMessagesFromEnabled 
        {
            get
            {
                return (bool)this["acceptMessagesFromEnabled"];
            }
            set
            {
                this["acceptMessagesFromEnabled"] = value;
            }
        }

        [ConfigurationProperty("rejectMessagesFromEnabled", DefaultValue = true)]
        public bool RejectMessagesFromEnabled
        {
            get
            {
                return (bool)this["rejectMessagesFromEnabled"];
            }
            set
            {
                this["rejectMessagesFromEnabled"] = value;
            }
        }
    }
}
