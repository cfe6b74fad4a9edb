/*
 * Holds one keyed on/off flag for calendar permissions, read and written under the key "enabled".
 * A merge ORs it with the other instance's flag, so the flag can only go from off to on.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    [Serializable]
    public class ExchangeCalendarPermissionsSettings : ExchangePropertiesSettingsContainer
    {
        private const string enabledKey = "enabled";

        public ExchangeCalendarPermissionsSettings()
            : base(false)
        {
        }

        [JsonConstructor]
        public ExchangeCalendarPermissionsSettings(bool enabled)
            : base(true)
        {
            Enabled = enabled;
        }

        /// <summary>
        /// Throws ArgumentNullException on null and InvalidCastException on a container of another
        /// type. Otherwise true on either side gives true, and only false with false leaves false.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeCalendarPermissionsSettings targetInstance = (ExchangeCalendarPermissionsSettings)instance;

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
