namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    using System;
    using Newtonsoft.Json;

    public class ExchangeDelegationSettings : ExchangePropertiesSettingsContainer
    {
        private const string sendAsEnabledKey = "sendAsEnabled";
        private const string sendOnBehalfOfEnabledKey = "sendOnBehalfOfEnabled";
        private const string fullAccessEnabledKey = "fullAccessEnabled";

        /// <summary>
        /// Held as a field outside the dictionary, so isAtLeastOneSettingsEnabled on this object
        /// does not look at it.
        /// </summary>
        private readonly ExchangeFullAccessSettings fullAccessSettings;

        public ExchangeDelegationSettings()
            : base(false)
        {
            // The writable instance gets its own writable nested object so that the nested
            // MergeWith call can succeed.
            this.fullAccessSettings = new ExchangeFullAccessSettings();
        }

        [JsonConstructor]
        public ExchangeDelegationSettings(bool fullAccessEnabled, bool sendAsEnabled, bool sendOnBehalfOfEnabled, ExchangeFullAccessSettings fullAccessSettings)
            : base(true)
        {
            // Rejecting null here keeps FullAccessSettings non-null for deserialized instances as
            // well.
            if (fullAccessSettings == null)
            {
                throw new ArgumentNullException("fullAccessSettings");
            }

            this.FullAccessEnabled = fullAccessEnabled;
            this.SendAsEnabled = sendAsEnabled;
            this.SendOnBehalfOfEnabled = sendOnBehalfOfEnabled;
            this.fullAccessSettings = fullAccessSettings;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeDelegationSettings otherSettings = (ExchangeDelegationSettings)instance;

            this.FullAccessEnabled |= otherSettings.FullAccessEnabled;
            this.SendAsEnabled |= otherSettings.SendAsEnabled;
            this.SendOnBehalfOfEnabled |= otherSettings.SendOnBehalfOfEnabled;
            // Runs after the outer flags are already ORed, so if the nested merge throws, those
            // outer changes stay. The nested MergeWith also checks the nested object's own
            // read-only flag.
            this.fullAccessSettings.MergeWith(otherSettings.FullAccessSettings);
        }

        public bool SendAsEnabled
        {
            get { return this.GetSettings(sendAsEnabledKey); }
            private set { this.SetSettings(sendAsEnabledKey, value); }
        }

        public bool SendOnBehalfOfEnabled
        {
            get { return this.GetSettings(sendOnBehalfOfEnabledKey); }
            private set { this.SetSettings(sendOnBehalfOfEnabledKey, value); }
        }

        public bool FullAccessEnabled
        {
            get { return this.GetSettings(fullAccessEnabledKey); }
            private set { this.SetSettings(fullAccessEnabledKey, value); }
        }

        public ExchangeFullAccessSettings FullAccessSettings
        {
            get { return this.fullAccessSettings; }
        }
    }
}
