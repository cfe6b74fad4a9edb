/*
 * Holds a single keyed on/off flag for booking policies. A merge ORs it with the other instance's
 * flag, so once the flag is on, no merge turns it off.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    [Serializable]
    public class ExchangeBookingPoliciesSettings : ExchangePropertiesSettingsContainer
    {
        private const string enabledKey = "enabled";

        public ExchangeBookingPoliciesSettings()
            : base(false)
        {
        }

        [JsonConstructor]
        public ExchangeBookingPoliciesSettings(bool enabled)
            : base(true)
        {
            Enabled = enabled;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException, and a container of another type throws
        /// InvalidCastException at the cast. Otherwise the result is true unless both flags are
        /// false.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeBookingPoliciesSettings targetInstance = (ExchangeBookingPoliciesSettings)instance;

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
