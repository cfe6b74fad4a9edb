/*
 * Holds the display settings for a Boolean item: the editor mode, custom texts for true and false,
 * and whether the label follows the checkbox. The three auto-properties and the integer form of
 * the mode are written as XML attributes. ToDto and FromDto copy all four settings to and from the
 * matching transfer object, field by field.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
    public class DirectoryPropertiesSectionItemBoolParams: DirectoryPropertiesSectionItemParams
    {
        private BooleanEditorMode editorMode;

        /// <summary>
        /// Serialized directly as XML attributes; unlike the editor mode, these need no integer
        /// wrapper.
        /// </summary>
        [XmlAttribute("labelAfterCheckbox")]
        public bool LabelAfterCheckbox
        {
            get;
            set;
        }

        [XmlAttribute("customTextForTrue")]
        public string CustomTextForTrue
        {
            get;
            set;
        }

        /// <summary>
        /// When a custom text is null, XmlSerializer omits the attribute, and it comes back null
        /// when the XML is read.
        /// </summary>
        [XmlAttribute("customTextForFalse")]
        public string CustomTextForFalse
        {
            get;
            set;
        }

        [XmlIgnore]
        public BooleanEditorMode EditorMode
        {
            get { return editorMode; }
            set { editorMode = value; }
        }

        /// <summary>
        /// The editor mode is persisted as its integer value through this property, while the
        /// enum-typed EditorMode is hidden from the serializer; unknown integers are cast without
        /// checking.
        /// </summary>
        [XmlAttribute("editorMode")]
        public int EditorModeInternal
        {
            get { return (int)editorMode; }
            set { editorMode = (BooleanEditorMode)value; }
        }

        public override PropertiesSectionItemType ParametersType
        {
            get
            {
                return PropertiesSectionItemType.Boolean;
            }
        }

        public override DirectoryPropertiesSectionItemParamsDto ToDto(WebInterfaceConvertToDtoOptions options)
        {
            // Every setting is copied, so a round trip through ToDto and then FromDto restores the
            // same four values.
            return new DirectoryPropertiesSectionItemBoolParamsDto
                                    {
                                       EditorMode = EditorMode,
                                       CustomTextForTrue = CustomTextForTrue,
                                       CustomTextForFalse = CustomTextForFalse,
                                       LabelAfterCheckbox = LabelAfterCheckbox
                                    };
        }

        public override void FromDto(DirectoryPropertiesSectionItemParamsDto dto)
        {
            // The direct cast throws InvalidCastException when the DTO belongs to another item
            // type.
            var boolParamsDto = (DirectoryPropertiesSectionItemBoolParamsDto)dto;
            EditorMode = boolParamsDto.EditorMode;
            CustomTextForTrue = boolParamsDto.CustomTextForTrue;
            CustomTextForFalse = boolParamsDto.CustomTextForFalse;
            LabelAfterCheckbox = boolParamsDto.LabelAfterCheckbox;
        }
    }
}
