/*
 * A single-flag settings container for mail tips. Its one Enabled bool is kept in the base
 * container under the "enabled" key. The JSON constructor sets it, and the parameterless
 * constructor leaves it unset. MergeWithCore OR-merges it with another instance.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeMailTipSettings : ExchangePropertiesSettingsContainer
    {
        private const string enabledKey = "enabled";

        public ExchangeMailTipSettings() : base(false)
        {
        }

        [JsonConstructor]
        public ExchangeMailTipSettings(bool enabled) : base(true)
        {
            Enabled = enabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            var i = (ExchangeMailTipSettings)instance;
            // This is an OR merge: once Enabled is true on either side, it stays true.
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
