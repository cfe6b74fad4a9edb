/*
 * Holds the email address section settings: two flags written as XML attributes and a nested
 * address-type block written as an XML element, plus copying to and from a DTO. The nested block
 * is created up front, and its setter swaps null for a fresh instance, so the other members can
 * use it without null checks.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
    public class ExchangeEmailAddressesSettings
    {
        private bool emailAddressesEnabled;
        private ExchangeEmailAddressTypesSettings addressTypes = new ExchangeEmailAddressTypesSettings();
        private bool autoUpdateBasedOnPolicyEnabled;

        [XmlAttribute("emailAddressesEnabled")]
        public bool EmailAddressesEnabled
        {
            get { return emailAddressesEnabled; }
            set { emailAddressesEnabled = value; }
        }

        [XmlElement("addressTypes", Namespace = "http://vendor.example/product")]
        public ExchangeEmailAddressTypesSettings AddressTypes
        {
            get { return addressTypes; }
            set { addressTypes = value ?? new ExchangeEmailAddressTypesSettings(); }
        }

        [XmlAttribute("autoUpdateBasedOnPolicyEnabled")]
        public bool AutoUpdateBasedOnPolicyEnabled
        {
            get { return autoUpdateBasedOnPolicyEnabled; }
            set { autoUpdateBasedOnPolicyEnabled = value; }
        }

        public ExchangeEmailAddressesSettingsDto ToDto()
        {
            return new ExchangeEmailAddressesSettingsDto
            {
                AutoUpdateBasedOnPolicyEnabled = AutoUpdateBasedOnPolicyEnabled,
                EmailAddressesEnabled = EmailAddressesEnabled,
                AddressTypes = AddressTypes?.ToDto() ?? new ExchangeEmailAddressTypesSettingsDto()
            };
        }

        /// <summary>
        /// dto must not be null. Both flags are overwritten, but the existing address-type object
        /// is updated in place rather than replaced, and a null dto.AddressTypes keeps the current
        /// types instead of resetting them.
        /// </summary>
        public void FromDto(ExchangeEmailAddressesSettingsDto dto)
        {
            EmailAddressesEnabled = dto.EmailAddressesEnabled;
            AutoUpdateBasedOnPolicyEnabled = dto.AutoUpdateBasedOnPolicyEnabled;

            if (dto.AddressTypes != null)
                AddressTypes.FromDto(dto.AddressTypes);
        }
    }
}
