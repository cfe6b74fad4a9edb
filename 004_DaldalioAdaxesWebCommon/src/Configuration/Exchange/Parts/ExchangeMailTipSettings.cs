/*
 * Holds one keyed on/off flag for mail tips. A merge ORs it with the other instance's flag, so the
 * result is off only when both flags are off.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    [Serializable]
    public class ExchangeMailTipSettings : ExchangePropertiesSettingsContainer
    {
        private const string enabledKey = "enabled";

        public ExchangeMailTipSettings()
            : base(false)
        {
        }

        [JsonConstructor]
        public ExchangeMailTipSettings(bool enabled)
            : base(true)
        {
            Enabled = enabled;
        }

        /// <summary>
        /// Throws on a null argument or on a container of another type. Otherwise the flag turns on
        /// if the other instance has it on, and it never turns off.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeMailTipSettings targetInstance = (ExchangeMailTipSettings)instance;

            Enabled |= targetInstance.Enabled;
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
