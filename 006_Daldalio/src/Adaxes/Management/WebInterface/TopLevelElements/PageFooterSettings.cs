/*
 * Holds whether a custom page footer is enabled, stored as an XML attribute, and its HTML, stored
 * as an XML element, and copies both values to and from PageFooterSettingsDto.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [XmlRoot("pageFooterSettings", Namespace = "http://daldalio.com/adaxes")]
    public class PageFooterSettings : ConfigurationSettingsContainer
    {
        private bool customFooterEnabled;
        private string customFooterHtml;

        [XmlAttribute("customFooterEnabled")]
        public bool CustomFooterEnabled
        {
            get { return customFooterEnabled; }
            set { customFooterEnabled = value; }
        }
        
        [XmlElement("customFooterHtml", Namespace = "http://daldalio.com/adaxes")]
        public string CustomFooterHtml
        {
            get { return customFooterHtml; }
            set { customFooterHtml = value; }
        }

        public PageFooterSettingsDto ToDto()
        {
            return new PageFooterSettingsDto
            {
                CustomFooterEnabled = CustomFooterEnabled,
                CustomFooterHtml = CustomFooterHtml
            };
        }

        /// <summary>
        /// Overwrites both values from the DTO, so a null CustomFooterHtml there clears the stored
        /// HTML; dto must not be null.
        /// </summary>
        public void FromDto(PageFooterSettingsDto dto)
        {
            CustomFooterEnabled = dto.CustomFooterEnabled;
            CustomFooterHtml = dto.CustomFooterHtml;
        }
    }
}
