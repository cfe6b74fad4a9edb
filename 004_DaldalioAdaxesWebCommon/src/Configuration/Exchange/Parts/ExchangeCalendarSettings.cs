/*
 * Holds one on/off flag in the inherited key-based store, created empty by the parameterless
 * constructor or filled from JSON, and merged with another instance by OR.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeCalendarSettings : ExchangePropertiesSettingsContainer
    {
        private const string enabledKey = "enabled";

        public ExchangeCalendarSettings()
            : base(false)
        {
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExchangeCalendarSettings(bool enabled)
            : base(true)
        {
            this.Enabled = enabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeCalendarSettings castedInstance = (ExchangeCalendarSettings)instance;

            // Bool | keeps a set flag set: false here and true in the other gives true.
            Enabled = Enabled | castedInstance.Enabled;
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
