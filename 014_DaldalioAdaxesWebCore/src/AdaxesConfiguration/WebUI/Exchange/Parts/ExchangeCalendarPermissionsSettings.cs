namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    using System;
    using Newtonsoft.Json;

    public class ExchangeCalendarPermissionsSettings : ExchangePropertiesSettingsContainer
    {
        private const string enabledKey = "enabled";

        public ExchangeCalendarPermissionsSettings()
            : base(false)
        {
        }

        /// <summary>
        /// Deserialized instances are read-only, and MergeWith on them throws
        /// InvalidOperationException.
        /// </summary>
        [JsonConstructor]
        public ExchangeCalendarPermissionsSettings(bool enabled)
            : base(true)
        {
            this.Enabled = enabled;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException, and a mismatched container type fails at
        /// the cast with InvalidCastException.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeCalendarPermissionsSettings otherSettings = (ExchangeCalendarPermissionsSettings)instance;

            this.Enabled |= otherSettings.Enabled;
        }

        public bool Enabled
        {
            get { return this.GetSettings(enabledKey); }
            private set { this.SetSettings(enabledKey, value); }
        }
    }
}
