/*
 * Holds two flags, stored as XML attributes, for showing My Approvals and My Requests, and copies
 * them one-to-one to and from MyApprovalsRequestsSettingsDto. Unlike the other settings classes
 * here, it has no XmlRoot and does not derive from ConfigurationSettingsContainer.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    public class MyApprovalsRequestsSettings
    {
        bool myApprovalsShowEnabled;
        bool myRequestsShowEnabled;

        [XmlAttribute("myApprovalsShowEnabled")]
        public bool MyApprovalsShowEnabled
        {
            get { return myApprovalsShowEnabled; }
            set { myApprovalsShowEnabled = value; }
        }

        [XmlAttribute("myRequestsShowEnabled")]
        public bool MyRequestsShowEnabled
        {
            get { return myRequestsShowEnabled; }
            set { myRequestsShowEnabled = value; }
        }


        public MyApprovalsRequestsSettingsDto ToDto()
        {
            return new MyApprovalsRequestsSettingsDto
            {
                MyApprovalsEnabled = MyApprovalsShowEnabled,
                MyRequestsEnabled = MyRequestsShowEnabled,
            };
        }

        public void FromDto(MyApprovalsRequestsSettingsDto dto)
        {
            // Both flags are overwritten from the DTO, with no partial update as in
            // LinkElementSettings.
            MyApprovalsShowEnabled = dto.MyApprovalsEnabled;
            MyRequestsShowEnabled = dto.MyRequestsEnabled;
        }
    }
}
