/*
 * Holds the account option flags for an account-options item. It keeps them as an
 * ADS_USER_FLAG_ENUM value but writes them to XML as the integer attribute "accountOptions". ToDto
 * and FromDto copy the flags to and from the matching transfer object.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
    public class DirectoryPropertiesSectionItemAccountOptionsParams : DirectoryPropertiesSectionItemParams
    {
        private ADS_USER_FLAG_ENUM accountOptions;

        [XmlIgnore]
        public ADS_USER_FLAG_ENUM AccountOptions
        {
            get { return accountOptions; }
            set { accountOptions = value; }
        }

        /// <summary>
        /// The serializer reads and writes this integer view, and the enum property is hidden from
        /// it. Any integer is cast back as is, with no check that it forms a defined flag
        /// combination.
        /// </summary>
        [XmlAttribute("accountOptions")]
        public int AccountOptionsInternal
        {
            get { return (int)accountOptions; }
            set { accountOptions = (ADS_USER_FLAG_ENUM)value; }
        }

        public override PropertiesSectionItemType ParametersType
        {
            get
            {
                return PropertiesSectionItemType.AccountOptions;
            }
        }

        public override DirectoryPropertiesSectionItemParamsDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            return new DirectoryPropertiesSectionItemAccountOptionsParamsDto
                                    {
                                        AccountOptions = AccountOptions
                                    };
        }

        public override void FromDto(DirectoryPropertiesSectionItemParamsDto dto)
        {
            // This is a direct cast, so a DTO of another parameters type throws
            // InvalidCastException. A null dto throws NullReferenceException on the next line.
            var accountOptionsDto = (DirectoryPropertiesSectionItemAccountOptionsParamsDto)dto;
            this.AccountOptions = accountOptionsDto.AccountOptions;
        }
    }
}
