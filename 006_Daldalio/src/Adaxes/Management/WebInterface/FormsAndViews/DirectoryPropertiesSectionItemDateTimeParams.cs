/*
 * Holds the single setting of a date-time item, whether the time part may be changed. It
 * serializes that setting as an XML attribute and copies it to and from the matching transfer
 * object.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
    public class DirectoryPropertiesSectionItemDateTimeParams : DirectoryPropertiesSectionItemParams
    {
        /// <summary>
        /// Starts as true, so a new object, or XML without the "allowChangeTime" attribute, allows
        /// changing the time.
        /// </summary>
        private bool allowChangeTime = true;

        [XmlAttribute("allowChangeTime")]
        public bool AllowChangeTime
        {
            get { return allowChangeTime; }
            set { allowChangeTime = value; }
        }

        public override PropertiesSectionItemType ParametersType
        {
            get
            {
                return PropertiesSectionItemType.DateTime;
            }
        }

        public override DirectoryPropertiesSectionItemParamsDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            return new DirectoryPropertiesSectionItemDateTimeParamsDto
                                    {
                                        AllowChangeTime = AllowChangeTime
                                    };
        }

        public override void FromDto(DirectoryPropertiesSectionItemParamsDto dto)
        {
            // The cast throws InvalidCastException for a DTO of another parameters type.
            var dateTimeParamsDto = (DirectoryPropertiesSectionItemDateTimeParamsDto)dto;
            AllowChangeTime = dateTimeParamsDto.AllowChangeTime;
        }
    }
}
