/*
 * Stores whether only a chosen set of email address types applies and which types, writes both as
 * XML attributes, and copies them to and from a DTO. The enum lives in one field, which code
 * reaches through an enum property and XML reaches through an int property.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
    public class ExchangeEmailAddressTypesSettings
    {
        private bool useSpecificTypes;
        private ExchangeEmailAddressTypes specificTypes;

        [XmlAttribute("useSpecificTypes")]
        public bool UseSpecificTypes
        {
            get { return useSpecificTypes; }
            set { useSpecificTypes = value; }
        }

        /// <summary>
        /// Marked XmlIgnore so the shared field is written only once, through
        /// SpecificTypesInternal, as a number.
        /// </summary>
        [XmlIgnore]
        public ExchangeEmailAddressTypes SpecificTypes
        {
            get { return specificTypes; }
            set { specificTypes = value; }
        }

        /// <summary>
        /// Casts both ways without checking, so the attribute holds the enum's numeric value, and
        /// any integer read back is kept even if it matches no named member.
        /// </summary>
        [XmlAttribute("specificTypes")]
        public int SpecificTypesInternal
        {
            get { return (int)specificTypes; }
            set { specificTypes = (ExchangeEmailAddressTypes)value; }
        }

        public ExchangeEmailAddressTypesSettingsDto ToDto()
        {
            return new ExchangeEmailAddressTypesSettingsDto
            {
                UseSpecificTypes = UseSpecificTypes,
                SpecificTypes = SpecificTypes
            };
        }

        public void FromDto(ExchangeEmailAddressTypesSettingsDto dto)
        {
            UseSpecificTypes = dto.UseSpecificTypes;
            SpecificTypes = dto.SpecificTypes;
        }
    }
}
