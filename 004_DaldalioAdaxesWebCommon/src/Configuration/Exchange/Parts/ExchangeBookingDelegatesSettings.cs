/*
 * Holds three keyed on/off flags for booking-delegate options, stored through the base container's
 * GetSettings and SetSettings. The JSON constructor sets all three flags, and the parameterless
 * constructor sets none. A merge ORs each flag with the other instance's, so a flag on in either
 * instance ends up on.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    [Serializable]
    public class ExchangeBookingDelegatesSettings : ExchangePropertiesSettingsContainer
    {
        private const string delegatesEnabledKey = "delegatesEnabled";
        private const string bookingRequestsEnabledKey = "bookingRequestsEnabled";
        private const string outOfPolicyRequestsEnabledKey = "outOfPolicyRequestsEnabled";

        public ExchangeBookingDelegatesSettings()
            : base(false)
        {
        }

        /// <summary>
        /// Json.NET matches each parameter to the JSON property with the same name, which is also
        /// the key the matching setter writes; a missing property is passed as false.
        /// </summary>
        [JsonConstructor]
        public ExchangeBookingDelegatesSettings(bool delegatesEnabled, bool bookingRequestsEnabled, bool outOfPolicyRequestsEnabled)
            : base(true)
        {
            DelegatesEnabled = delegatesEnabled;
            BookingRequestsEnabled = bookingRequestsEnabled;
            OutOfPolicyRequestsEnabled = outOfPolicyRequestsEnabled;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException, and a container of another type throws
        /// InvalidCastException at the cast. Otherwise each flag becomes true if it was true on
        /// either side; for example, false merged with true gives true.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeBookingDelegatesSettings targetInstance = (ExchangeBookingDelegatesSettings)instance;

            DelegatesEnabled |= targetInstance.DelegatesEnabled;
            BookingRequestsEnabled |= targetInstance.BookingRequestsEnabled;
            OutOfPolicyRequestsEnabled |= targetInstance.OutOfPolicyRequestsEnabled;
        }

        /// <summary>
        /// The setters are private, so the flags can be changed only by the JSON constructor and by
        /// merging.
        /// </summary>
        public bool DelegatesEnabled
        {
            get
            {
                return GetSettings(delegatesEnabledKey);
            }
            private set
            {
                SetSettings(delegatesEnabledKey, value);
            }
        }

        public bool BookingRequestsEnabled
        {
            get
            {
                return GetSettings(bookingRequestsEnabledKey);
            }
            private set
            {
                SetSettings(bookingRequestsEnabledKey, value);
            }
        }

        public bool OutOfPolicyRequestsEnabled
        {
            get
            {
                return GetSettings(outOfPolicyRequestsEnabledKey);
            }
            private set
            {
                SetSettings(outOfPolicyRequestsEnabledKey, value);
            }
        }
    }
}
