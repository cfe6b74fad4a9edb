/*
 * Holds the delegation section's send-as, send-on-behalf and full-access switches as XML
 * attributes, plus a nested full-access settings object as a child element. The nested object
 * follows the same pattern as the aggregate settings class. Callers use a get-only interface
 * property, XmlSerializer uses a concrete property with a setter, and both read one field.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [Serializable]
    public class AdmWebUIExchangeDelegationSettings :
        IAdmWebUIExchangeDelegationSettings,
        IAdmWebUIExchangeDelegationSettings2
    {
        private bool sendAsEnabled;
        private bool sendOnBehalfOfEnabled;
        private bool fullAccessEnabled;

        [XmlAttribute("sendAsEnabled")]
        public bool SendAsEnabled
        {
            get { return sendAsEnabled; }
            set { sendAsEnabled = value; }
        }

        [XmlAttribute("sendOnBehalfOfEnabled")]
        public bool SendOnBehalfOfEnabled
        {
            get { return sendOnBehalfOfEnabled; }
            set { sendOnBehalfOfEnabled = value; }
        }

        [XmlAttribute("fullAccessEnabled")]
        public bool FullAccessEnabled
        {
            get { return fullAccessEnabled; }
            set { fullAccessEnabled = value; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeFullAccessSettings FullAccessSettings
        {
            get { return fullAccessSettings; }
        }

        /// <summary>
        /// Created here and replaced with a new instance whenever null is assigned, so
        /// FullAccessSettings never returns null.
        /// </summary>
        private AdmWebUIExchangeFullAccessSettings fullAccessSettings = new AdmWebUIExchangeFullAccessSettings();

        [XmlElement("fullAccessSettings", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeFullAccessSettings FullAccessSettingsInternal
        {
            get { return fullAccessSettings; }
            set { fullAccessSettings = value ?? new AdmWebUIExchangeFullAccessSettings(); }
        }
    }
}
