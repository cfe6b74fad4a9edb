/*
 * Holds one calendar-section switch, written by XmlSerializer as the enabled attribute and false
 * unless set or loaded.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [Serializable]
    public class AdmWebUIExchangeCalendarSettings : IAdmWebUIExchangeCalendarSettings
    {
        private bool enabled;

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
    }
}
