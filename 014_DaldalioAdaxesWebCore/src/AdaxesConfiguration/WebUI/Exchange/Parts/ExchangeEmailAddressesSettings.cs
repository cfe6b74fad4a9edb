namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    using System;
    using Newtonsoft.Json;

    public class ExchangeEmailAddressesSettings : ExchangePropertiesSettingsContainer
    {
        private const string emailAddressesEnabledKey = "emailAddressesEnabled";
        private const string autoUpdateBasedOnPolicyEnabledKey = "autoUpdateBasedOnPolicyEnabled";

        public ExchangeEmailAddressesSettings()
            : base(false)
        {
        }

        /// <summary>
        /// Parameters are bound to JSON by name, so listing them in a different order from the
        /// properties has no effect. The instance is read-only afterwards.
        /// </summary>
        [JsonConstructor]
        public ExchangeEmailAddressesSettings(bool autoUpdateBasedOnPolicyEnabled, bool emailAddressesEnabled)
            : base(true)
        {
            this.AutoUpdateBasedOnPolicyEnabled = autoUpdateBasedOnPolicyEnabled;
            this.EmailAddressesEnabled = emailAddressesEnabled;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException, and a container of another type throws
        /// InvalidCastException at the cast.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeEmailAddressesSettings otherSettings = (ExchangeEmailAddressesSettings) instance;

            this.AutoUpdateBasedOnPolicyEnabled |= otherSettings.AutoUpdateBasedOnPolicyEnabled;
            this.EmailAddressesEnabled |= otherSettings.EmailAddressesEnabled;
        }

        public bool EmailAddressesEnabled
        {
            get { return this.GetSettings(emailAddressesEnabledKey); }
            private set { this.SetSettings(emailAddressesEnabledKey, value); }
        }

        public bool AutoUpdateBasedOnPolicyEnabled 
        {
            get { return this.GetSettings(autoUpdateBasedOnPolicyEnabledKey); }
            private set { this.SetSettings(autoUpdateBasedOnPolicyEnabledKey, value); }
        }
    }
}
