namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    using System;
    using Newtonsoft.Json;

    public class ExchangeFullAccessSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// These fields bypass the dictionary, and this class does not override
        /// isAtLeastOneSettingsEnabled, so that method returns false here whatever the fields hold.
        /// </summary>
        private bool doNotShowDefaultDelegatesEnabled;
        private bool allowControlAutoMappingFeatureEnabled;

        public ExchangeFullAccessSettings()
            : base(false)
        {
        }

        [JsonConstructor]
        public ExchangeFullAccessSettings(bool doNotShowDefaultDelegatesEnabled, bool allowControlAutoMappingFeatureEnabled)
            : base(true)
        {
            this.doNotShowDefaultDelegatesEnabled = doNotShowDefaultDelegatesEnabled;
            this.allowControlAutoMappingFeatureEnabled = allowControlAutoMappingFeatureEnabled;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException and a different container type throws
        /// InvalidCastException. The fields are ORed directly rather than through SetSettings.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeFullAccessSettings otherSettings = (ExchangeFullAccessSettings)instance;

            this.doNotShowDefaultDelegatesEnabled |= otherSettings.DoNotShowDefaultDelegatesEnabled;
            this.allowControlAutoMappingFeatureEnabled |= otherSettings.AllowControlAutoMappingFeatureEnabled;
        }

        public bool DoNotShowDefaultDelegatesEnabled
        {
            get { return this.doNotShowDefaultDelegatesEnabled; }
        }

        public bool AllowControlAutoMappingFeatureEnabled
        {
            get { return this.allowControlAutoMappingFeatureEnabled; }
        }
    }
}
