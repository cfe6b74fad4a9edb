/*
 * Holds two flags for accepting and rejecting messages from senders, stored through the base
 * GetSettings/SetSettings by key. MergeWithCore ORs a peer instance's flags into this one.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeMessageDeliveryRestrictionsSettingsDto : ExchangePropertiesSettingsContainer {
        public bool AcceptMessagesFromEnabled {
            get
            {
                return GetSettings("acceptMessagesFromEnabled");
            }
            set
            {
                SetSettings("acceptMessagesFromEnabled", value);
            }
        }
        public bool RejectMessagesFromEnabled {
            get
            {
                return GetSettings("rejectMessagesFromEnabled");
            }
            set
            {
                SetSettings("rejectMessagesFromEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            // The argument must be this same type; another subtype throws InvalidCastException.
            ExchangeMessageDeliveryRestrictionsSettingsDto dtoInstance = (ExchangeMessageDeliveryRestrictionsSettingsDto)instance;
            // Example: accept off here and on there becomes on; both off stays off.
            AcceptMessagesFromEnabled |= dtoInstance.AcceptMessagesFromEnabled;
            RejectMessagesFromEnabled |= dtoInstance.RejectMessagesFromEnabled;
        }
    }
}
