/*
 * Holds one accent color as an integer, written to XML as the accent1Color attribute, and copies
 * it to and from ColorsSettingsDto.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [System.Xml.Serialization.XmlRoot("colorsSettings", Namespace = "http://daldalio.com/adaxes")]
    public class ColorsSettings : ConfigurationSettingsContainer
    {
        private int accentColor;

        [System.Xml.Serialization.XmlAttribute("accent1Color")]
        public int AccentColor
        {
            get => accentColor;
            set => accentColor = value;
        }

        public ColorsSettingsDto ToDto()
        {
            return new ColorsSettingsDto
            {
                AccentColor = this.AccentColor
            };
        }

        /// <summary>
        /// The value is copied as is, with no range check, and a null dto throws
        /// NullReferenceException.
        /// </summary>
        public void FromDto(ColorsSettingsDto dto)
        {
            AccentColor = dto.AccentColor;
        }
    }
}
