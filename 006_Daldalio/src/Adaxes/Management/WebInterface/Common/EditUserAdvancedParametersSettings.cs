/*
 * Records whether user editing offers all advanced parameter sections or only a listed set, stored
 * as an XML attribute and an XML array. The DTO conversions copy both values directly. The section
 * array is shared by reference with the DTO rather than copied, so changing its elements affects
 * both objects.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    public class EditUserAdvancedParametersSettings
    {
        [XmlAttribute("allSections")]
        public bool AllSections { get; set; }

        [XmlArray("specificSections", Namespace = "http://daldalio.com/adaxes")]
        [XmlArrayItem("add", Namespace = "http://daldalio.com/adaxes")]
        public EditUserAdvancedParametersSectionType[] SpecificSections { get; set; }

        public EditUserAdvancedParametersSettingsDto ToDto()
        {
            return new EditUserAdvancedParametersSettingsDto
            {
                AllSections = AllSections,
                SpecificSections = SpecificSections
            };
        }

        public void FromDto(EditUserAdvancedParametersSettingsDto dto)
        {
            AllSections = dto.AllSections;
            SpecificSections = dto.SpecificSections;
        }
    }
}
