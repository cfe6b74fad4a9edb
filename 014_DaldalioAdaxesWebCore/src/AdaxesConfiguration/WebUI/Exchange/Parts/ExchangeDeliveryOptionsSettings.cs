namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    using System;
    using Newtonsoft.Json;

    public class ExchangeDeliveryOptionsSettings : ExchangePropertiesSettingsContainer
    {
        private const string forwardingAddressEnabledKey = "forwardingAddressEnabled";
        private const string recipientsLimitsEnabledKey = "recipientsLimitsEnabled";

        public ExchangeDeliveryOptionsSettings()
            : base(false)
        {
        }

        /// <summary>
        /// Newtonsoft.Json binds these parameters by name; the resulting instance is read-only, so
        /// merging into it throws InvalidOperationException.
        /// </summary>
        [JsonConstructor]
        public ExchangeDeliveryOptionsSettings(bool forwardingAddressEnabled, bool recipientsLimitsEnabled)
            : base(true)
        {
            this.ForwardingAddressEnabled = forwardingAddressEnabled;
            this.RecipientsLimitsEnabled = recipientsLimitsEnabled;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException and a different container type throws
        /// InvalidCastException. After a merge, both keys exist in the dictionary even if both are
        /// false.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeDeliveryOptionsSettings otherSettings = (ExchangeDeliveryOptionsSettings)instance;

            this.ForwardingAddressEnabled |= otherSettings.ForwardingAddressEnabled;
            this.RecipientsLimitsEnabled |= otherSettings.RecipientsLimitsEnabled;
        }

        public bool ForwardingAddressEnabled
        {
            get { return this.GetSettings(forwardingAddressEnabledKey); }
            private set { this.SetSettings(forwardingAddressEnabledKey, value); }
        }

        public bool RecipientsLimitsEnabled
        {
            get { return this.GetSettings(recipientsLimitsEnabledKey); }
            private set { this.SetSettings(recipientsLimitsEnabledKey, value); }
        }
    }
}
