/*
 * Holds one switch for the booking-policies section, stored by XmlSerializer as the enabled
 * attribute and false until set or loaded.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [Serializable]
    public class AdmWebUIExchangeBookingPoliciesSettings : IAdmWebUIExchangeBookingPoliciesSettings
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
