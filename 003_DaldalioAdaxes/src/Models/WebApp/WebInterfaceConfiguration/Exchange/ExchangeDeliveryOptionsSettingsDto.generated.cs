/*
 * Holds two delivery-option flags in the base settings store under camel-case keys. MergeWithCore
 * ORs another instance's flags into this one.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeDeliveryOptionsSettingsDto : ExchangePropertiesSettingsContainer {
        public bool ForwardingAddressEnabled {
            get
            {
                return GetSettings("forwardingAddressEnabled");
            }
            set
            {
                SetSettings("forwardingAddressEnabled", value);
            }
        }
        public bool RecipientsLimitsEnabled {
            get
            {
                return GetSettings("recipientsLimitsEnabled");
            }
            set
            {
                SetSettings("recipientsLimitsEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            // Casting requires the argument to be an ExchangeDeliveryOptionsSettingsDto; another
            // subtype throws InvalidCastException.
            ExchangeDeliveryOptionsSettingsDto dtoInstance = (ExchangeDeliveryOptionsSettingsDto)instance;
            // Example: forwarding off here and on there becomes on; both off stays off.
            ForwardingAddressEnabled |= dtoInstance.ForwardingAddressEnabled;
            RecipientsLimitsEnabled |= dtoInstance.RecipientsLimitsEnabled;
        }
    }
}
