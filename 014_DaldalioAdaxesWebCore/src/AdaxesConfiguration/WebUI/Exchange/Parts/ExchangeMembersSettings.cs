/*
 * A single-flag container for members settings. Enabled is kept in the base store under "enabled",
 * set by the JSON constructor and OR-merged with another instance.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeMembersSettings : ExchangePropertiesSettingsContainer
    {
        private const string enabledKey = "enabled";

        public ExchangeMembersSettings() : base(false)
        {
        }

        /// <summary>
        /// Newtonsoft.Json fills enabled by name; if the JSON lacks it, it is false.
        /// </summary>
        [JsonConstructor]
        public ExchangeMembersSettings(bool enabled) : base (true)
        {
            Enabled = enabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            var i = (ExchangeMembersSettings)instance;
            // Enabled can become true here but never false.
            Enabled |= i.Enabled;
        }

        public bool Enabled
        {
            get
            {
                return GetSettings(enabledKey);
            }
            private set
            {
                SetSettings(enabledKey, value);
            }
        }
    }
}
