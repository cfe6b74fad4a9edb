namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    using System;
    using Newtonsoft.Json;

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
        /// Instances built here are read-only, so they can be merged from but not into; MergeWith
        /// on them throws InvalidOperationException.
        /// </summary>
        [JsonConstructor]
        public ExchangeBookingDelegatesSettings(bool delegatesEnabled, bool bookingRequestsEnabled, bool outOfPolicyRequestsEnabled)
            : base(true)
        {
            this.DelegatesEnabled = delegatesEnabled;
            this.BookingRequestsEnabled = bookingRequestsEnabled;
            this.OutOfPolicyRequestsEnabled = outOfPolicyRequestsEnabled;
        }

        /// <summary>
        /// ORs each of the three flags from instance into this one, so after one merge all three
        /// keys are present in the dictionary. A null argument throws ArgumentNullException, and
        /// any other container type throws InvalidCastException at the cast.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeBookingDelegatesSettings otherSettings = (ExchangeBookingDelegatesSettings) instance;

            this.DelegatesEnabled |= otherSettings.DelegatesEnabled;
            this.BookingRequestsEnabled |= otherSettings.BookingRequestsEnabled;
            this.OutOfPolicyRequestsEnabled |= otherSettings.OutOfPolicyRequestsEnabled;
        }

        public bool DelegatesEnabled
        {
            get { return this.GetSettings(delegatesEnabledKey); }
            private set { this.SetSettings(delegatesEnabledKey, value); }
        }

        public bool BookingRequestsEnabled
        {
            get { return this.GetSettings(bookingRequestsEnabledKey); }
            private set { this.SetSettings(bookingRequestsEnabledKey, value); }
        }

        public bool OutOfPolicyRequestsEnabled
        {
            get { return this.GetSettings(outOfPolicyRequestsEnabledKey); }
            private set { this.SetSettings(outOfPolicyRequestsEnabledKey, value); }
        }
    }
}
