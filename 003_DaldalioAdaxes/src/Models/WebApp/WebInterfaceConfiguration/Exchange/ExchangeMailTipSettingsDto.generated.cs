/*
 * Keeps a single mail-tip flag under the key "enabled" in the base store and ORs in another
 * instance's flag on merge.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeMailTipSettingsDto : ExchangePropertiesSettingsContainer {
        public bool Enabled {
            get
            {
                return GetSettings("enabled");
            }
            set
            {
                SetSettings("enabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            ExchangeMailTipSettingsDto dtoInstance = (ExchangeMailTipSettingsDto)instance;
            // On if either side is on; a merge cannot switch it off.
            Enabled |= dtoInstance.Enabled;
        }
    }
}
