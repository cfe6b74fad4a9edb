namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    using System;
    using Newtonsoft.Json;

    public class ExchangeBookingPoliciesSettings : ExchangePropertiesSettingsContainer
    {
        private const string enabledKey = "enabled";

        public ExchangeBookingPoliciesSettings()
            : base(false)
        {
        }

        /// <summary>
        /// Read-only from the start, so this instance can be a merge source but not a merge target.
        /// </summary>
        [JsonConstructor]
        public ExchangeBookingPoliciesSettings(bool enabled)
            : base(true)
        {
            this.Enabled = enabled;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException; a container of another type throws
        /// InvalidCastException.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeBookingPoliciesSettings otherSettings = (ExchangeBookingPoliciesSettings) instance;

            this.Enabled |= otherSettings.Enabled;
        }

        public bool Enabled
        {
            get { return this.GetSettings(enabledKey); }
            private set { this.SetSettings(enabledKey, value); }
        }
    }
}
