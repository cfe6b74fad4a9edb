/*
 * Holds three delegation flags kept through GetSettings/SetSettings, plus a nested
 * ExchangeFullAccessSettingsDto for finer full-access options. MergeWithCore ORs the three flags
 * from another instance. It then passes that instance's nested full-access object to
 * FullAccessSettings.MergeWith, so the merge reaches one level down.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeDelegationSettingsDto : ExchangePropertiesSettingsContainer {
        public bool SendAsEnabled {
            get
            {
                return GetSettings("sendAsEnabled");
            }
            set
            {
                SetSettings("sendAsEnabled", value);
            }
        }
        public bool SendOnBehalfOfEnabled {
            get
            {
                return GetSettings("sendOnBehalfOfEnabled");
            }
            set
            {
                SetSettings("sendOnBehalfOfEnabled", value);
            }
        }
        public bool FullAccessEnabled {
            get
            {
                return GetSettings("fullAccessEnabled");
            }
            set
            {
                SetSettings("fullAccessEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            ExchangeDelegationSettingsDto dtoInstance = (ExchangeDelegationSettingsDto)instance;
            // Each line only turns a flag on: true on either side leaves true here.
            FullAccessEnabled |= dtoInstance.FullAccessEnabled;
            SendAsEnabled |= dtoInstance.SendAsEnabled;
            SendOnBehalfOfEnabled |= dtoInstance.SendOnBehalfOfEnabled;
            // Runs after the flags and merges into the nested object this instance holds, not into
            // a copy.
            FullAccessSettings.MergeWith(dtoInstance.FullAccessSettings);
        }
        /// <summary>
        /// Created with the instance, so the nested merge above has an object to call into unless a
        /// caller assigns a different one.
        /// </summary>
        public ExchangeFullAccessSettingsDto FullAccessSettings { get; set; } = new ExchangeFullAccessSettingsDto();
    }
}
