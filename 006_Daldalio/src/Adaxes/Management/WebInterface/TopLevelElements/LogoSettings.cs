/*
 * Stores whether the logo is shown and the logo image bytes, serialized as an XML attribute and an
 * element, and converts both to and from LogoSettingsDto.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [XmlRoot("logoSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class LogoSettings : ConfigurationSettingsContainer
    {
        bool logoEnabled;
        byte[] logoBytes;

        [XmlAttribute("logoEnabled")]
        public bool LogoEnabled
        {
            get { return logoEnabled; }
            set { logoEnabled = value; }
        }

        [XmlElement("logoBytes", Namespace = AdaxesXml.NamespaceUri)]
        public byte[] LogoBytes
        {
            get
            {
                // A null field is replaced by an empty array on first read, so callers and the
                // serializer never receive null.
                return logoBytes ?? (logoBytes = Array.Empty<byte>());
            }
            set
            {
                logoBytes = value ?? Array.Empty<byte>();
            }
        }


        public LogoSettingsDto ToDto()
        {
            var dto = new LogoSettingsDto
            {
                LogoEnabled = LogoEnabled,
            };

            // An empty array is sent as null, so a DTO consumer sees null when no logo is stored.
            dto.LogoBytes = LogoBytes?.Length > 0 ? LogoBytes : null;

            return dto;
        }

        public void FromDto(LogoSettingsDto dto)
        {
            LogoEnabled = dto.LogoEnabled;
            // Null in the DTO keeps the current bytes, while an empty array clears them.
            if (dto.LogoBytes != null)
                LogoBytes = dto.LogoBytes;
        }
    }
}
