/*
 * Holds web interface configurator settings serialized as an AdmWebUIConfiguratorSettings element,
 * whose single automatic logon flag is written as its isAutologonEnabled attribute.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;

    [Serializable]
    [XmlRoot("AdmWebUIConfiguratorSettings")]
    public class AdmWebInterfaceConfiguratorSettings : IAdmWebInterfaceConfiguratorSettings
    {
        private bool autoLogonEnabled;

        [XmlAttribute("isAutologonEnabled")]
        public bool AutoLogonEnabled
        {
            get
            {
                return this.autoLogonEnabled;
            }

            set
            {
                this.autoLogonEnabled = value;
            }
        }
    }
}
