/*
 * Holds one keyed on/off flag for members settings. A merge ORs it with the other instance's flag,
 * so it ends up on if either side is on.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    [Serializable]
    public class ExchangeMembersSettings : ExchangePropertiesSettingsContainer
    {
        private const string enabledKey = "enabled";

        public ExchangeMembersSettings()
            : base(false)
        {
        }

        [JsonConstructor]
        public ExchangeMembersSettings(bool enabled)
            : base(true)
        {
            Enabled = enabled;
        }

        /// <summary>
        /// Throws ArgumentNullException on null and InvalidCastException on a container of another
        /// type. Otherwise false merged with true gives true, and a flag that is already on stays
        /// on.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeMembersSettings targetInstance = (ExchangeMembersSettings)instance;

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
