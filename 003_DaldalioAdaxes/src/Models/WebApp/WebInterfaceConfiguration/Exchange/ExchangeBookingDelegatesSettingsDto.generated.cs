/*
 * Holds three booking flags stored through the base GetSettings/SetSettings by string key.
 * MergeWithCore combines another instance into this one with a per-flag OR, so anything enabled on
 * either side ends up enabled here.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeBookingDelegatesSettingsDto : ExchangePropertiesSettingsContainer {
        public bool DelegatesEnabled {
            get
            {
                return GetSettings("delegatesEnabled");
            }
            set
            {
                SetSettings("delegatesEnabled", value);
            }
        }
        public bool BookingRequestsEnabled {
            get
            {
                return GetSettings("bookingRequestsEnabled");
            }
            set
            {
                SetSettings("bookingRequestsEnabled", value);
            }
        }
        public bool OutOfPolicyRequestsEnabled {
            get
            {
                return GetSettings("outOfPolicyRequestsEnabled");
            }
            set
            {
                SetSettings("outOfPolicyRequestsEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            // The cast only succeeds for another ExchangeBookingDelegatesSettingsDto; any other
            // subtype throws InvalidCastException.
            ExchangeBookingDelegatesSettingsDto dtoInstance = (ExchangeBookingDelegatesSettingsDto)instance;
            // Example: DelegatesEnabled false here and true there becomes true; a flag ends false
            // only when both sides are false.
            DelegatesEnabled |= dtoInstance.DelegatesEnabled;
            BookingRequestsEnabled |= dtoInstance.BookingRequestsEnabled;
            OutOfPolicyRequestsEnabled |= dtoInstance.OutOfPolicyRequestsEnabled;
        }
    }
}
