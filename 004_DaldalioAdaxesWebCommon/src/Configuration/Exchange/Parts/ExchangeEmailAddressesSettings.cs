/*
 * Holds two on/off flags in the inherited key-based store, set from JSON or left as the base class
 * starts them, and folds in another instance's flags with OR during a merge. The JSON constructor
 * lists its parameters in a different order from the keys, which does not matter because
 * Newtonsoft binds them by parameter name.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeEmailAddressesSettings : ExchangePropertiesSettingsContainer
    {
        private const string emailAddressesEnabledKey = "emailAddressesEnabled";
        private const string autoUpdateBasedOnPolicyEnabledKey = "autoUpdateBasedOnPolicyEnabled";

        public ExchangeEmailAddressesSettings()
            : base(false)
        {
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExchangeEmailAddressesSettings(
            bool autoUpdateBasedOnPolicyEnabled,
            bool emailAddressesEnabled)
            : base(true)
        {
            this.AutoUpdateBasedOnPolicyEnabled = autoUpdateBasedOnPolicyEnabled;
            this.EmailAddressesEnabled = emailAddressesEnabled;
        }

        /// <summary>
        /// Null is rejected before the cast; any non-null argument must be an
        /// ExchangeEmailAddressesSettings, or the cast throws.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeEmailAddressesSettings castedInstance = (ExchangeEmailAddressesSettings)instance;

            // Each flag becomes true if it was true on either side, so repeated merges can only
            // add enabled flags.
            AutoUpdateBasedOnPolicyEnabled = AutoUpdateBasedOnPolicyEnabled | castedInstance.AutoUpdateBasedOnPolicyEnabled;
            EmailAddressesEnabled = EmailAddressesEnabled | castedInstance.EmailAddressesEnabled;
        }

        public bool EmailAddressesEnabled
        {
            get
            {
                return GetSettings(emailAddressesEnabledKey);
            }

            private set
            {
                SetSettings(emailAddressesEnabledKey, value);
            }
        }

        public bool AutoUpdateBasedOnPolicyEnabled
        {
            get
            {
                return GetSettings(autoUpdateBasedOnPolicyEnabledKey);
            }

            private set
            {
                SetSettings(autoUpdateBasedOnPolicyEnabledKey, value);
            }
        }
    }
}
