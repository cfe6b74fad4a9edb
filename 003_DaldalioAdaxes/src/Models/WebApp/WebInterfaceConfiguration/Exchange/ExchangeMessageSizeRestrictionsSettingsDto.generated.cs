/*
 * Holds two flags for receive and send size limits, stored through the base
 * GetSettings/SetSettings by key. MergeWithCore combines a peer instance with a per-flag OR.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeMessageSizeRestrictionsSettingsDto : ExchangePropertiesSettingsContainer {
        public bool MaxReceivingMessageSizeEnabled {
            get
            {
                return GetSettings("maxReceivingMessageSizeEnabled");
            }
            set
            {
                SetSettings("maxReceivingMessageSizeEnabled", value);
            }
        }
        public bool MaxSendingMessageSizeEnabled {
            get
            {
                return GetSettings("maxSendingMessageSizeEnabled");
            }
            set
            {
                SetSettings("maxSendingMessageSizeEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            // Requires an ExchangeMessageSizeRestrictionsSettingsDto; other subtypes throw
            // InvalidCastException.
            ExchangeMessageSizeRestrictionsSettingsDto dtoInstance = (ExchangeMessageSizeRestrictionsSettingsDto)instance;
            // Example: receive limit on there and off here becomes on; send limit off on both
            // sides stays off.
            MaxReceivingMessageSizeEnabled |= dtoInstance.MaxReceivingMessageSizeEnabled;
            MaxSendingMessageSizeEnabled |= dtoInstance.MaxSendingMessageSizeEnabled;
        }
    }
}
