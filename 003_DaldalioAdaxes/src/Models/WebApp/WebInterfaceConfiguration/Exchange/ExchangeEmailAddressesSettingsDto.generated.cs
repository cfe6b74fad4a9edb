/*
 * Holds two email-address flags in the base settings store, plus an AddressTypes object.
 * MergeWithCore ORs the two flags from another instance into this one.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeEmailAddressesSettingsDto : ExchangePropertiesSettingsContainer {
        public bool EmailAddressesEnabled {
            get
            {
                return GetSettings("emailAddressesEnabled");
            }
            set
            {
                SetSettings("emailAddressesEnabled", value);
            }
        }
        public bool AutoUpdateBasedOnPolicyEnabled {
            get
            {
                return GetSettings("autoUpdateBasedOnPolicyEnabled");
            }
            set
            {
                SetSettings("autoUpdateBasedOnPolicyEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            ExchangeEmailAddressesSettingsDto dtoInstance = (ExchangeEmailAddressesSettingsDto)instance;
            // Only these two flags take part in the merge; AddressTypes keeps this instance's
            // value.
            AutoUpdateBasedOnPolicyEnabled |= dtoInstance.AutoUpdateBasedOnPolicyEnabled;
            EmailAddressesEnabled |= dtoInstance.EmailAddressesEnabled;
        }
        /// <summary>
        /// Created with the instance so AddressTypes is not null on a freshly built object.
        /// </summary>
        public ExchangeEmailAddressTypesSettingsDto AddressTypes { get; set; } = new ExchangeEmailAddressTypesSettingsDto();
    }
}
