/*
 * Keeps a single flag, stored as an XML attribute, for showing user information in the home page
 * header, and copies it to and from the DTO's DisplayUserInfo.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [XmlRoot("homepageHeaderSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class HomePageHeaderSettings : ConfigurationSettingsContainer
    {
        bool enabled;

        /// <summary>
        /// The property is named Enabled but is serialized as displayUserInfoEnabled, the name used
        /// in the stored XML.
        /// </summary>
        [XmlAttribute("displayUserInfoEnabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public HomePageHeaderSettingsDto ToDto()
        {
            return new HomePageHeaderSettingsDto { DisplayUserInfo = Enabled };
        }

        public void FromDto(HomePageHeaderSettingsDto dto)
        {
            Enabled = dto.DisplayUserInfo;
        }
    }
}
