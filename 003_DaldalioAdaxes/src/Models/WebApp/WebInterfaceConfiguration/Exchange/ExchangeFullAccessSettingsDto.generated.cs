/*
 * Carries two full-access options as plain auto-properties and merges another instance of the same
 * type into this one with a per-flag OR.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeFullAccessSettingsDto : ExchangePropertiesSettingsContainer {
        /// <summary>
        /// Unlike its sibling settings classes, these flags are ordinary backing-field properties
        /// and do not go through GetSettings or SetSettings.
        /// </summary>
        public bool DoNotShowDefaultDelegatesEnabled { get; set; }
        public bool AllowControlAutoMappingFeatureEnabled { get; set; }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            ExchangeFullAccessSettingsDto dtoInstance = (ExchangeFullAccessSettingsDto)instance;
            // A true on either side leaves true here; merging never resets either flag.
            DoNotShowDefaultDelegatesEnabled |= dtoInstance.DoNotShowDefaultDelegatesEnabled;
            AllowControlAutoMappingFeatureEnabled |= dtoInstance.AllowControlAutoMappingFeatureEnabled;
        }
    }
}
