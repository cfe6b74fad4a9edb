/*
 * Holds the content type for a binary-value item. It stores it as a BinaryEditorContentType but
 * serializes it as the integer attribute "contentType", and copies it to and from the matching
 * transfer object in ToDto and FromDto.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
    public class DirectoryPropertiesSectionItemBinaryParams : DirectoryPropertiesSectionItemParams
    {
        private BinaryEditorContentType contentType;

        [XmlIgnore]
        public BinaryEditorContentType ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        /// <summary>
        /// The XML carries the enum's numeric value, and reading casts the integer straight back to
        /// the enum without validating it.
        /// </summary>
        [XmlAttribute("contentType")]
        public int ContentTypeInternal
        {
            get { return (int)contentType; }
            set { contentType = (BinaryEditorContentType)value; }
        }

        public override PropertiesSectionItemType ParametersType
        {
            get
            {
                return PropertiesSectionItemType.Binary;
            }
        }

        public override DirectoryPropertiesSectionItemParamsDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            return new DirectoryPropertiesSectionItemBinaryParamsDto
                                    {
                                        ContentType = ContentType
                                    };
        }

        public override void FromDto(DirectoryPropertiesSectionItemParamsDto dto)
        {
            // A DTO of any other parameters type fails this cast with InvalidCastException.
            var binaryParamsDto = (DirectoryPropertiesSectionItemBinaryParamsDto)dto;
            ContentType = binaryParamsDto.ContentType;
        }
    }
}
