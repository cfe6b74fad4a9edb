/*
 * Holds two delivery-option switches, one for a forwarding address and one for recipient limits.
 * Each is a bool that XmlSerializer stores as a like-named attribute.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [Serializable]
    public class AdmWebUIExchangeDeliveryOptionsSettings : IAdmWebUIExchangeDeliveryOptionsSettings
    {
        /// <summary>
        /// Both default to false, and a load leaves any missing attribute's switch at false.
        /// </summary>
        private bool forwardingAddressEnabled;
        private bool recipientsLimitsEnabled;

        [XmlAttribute("forwardingAddressEnabled")]
        public bool ForwardingAddressEnabled
        {
            get { return forwardingAddressEnabled; }
            set { forwardingAddressEnabled = value; }
        }

        [XmlAttribute("recipientsLimitsEnabled")]
        public bool RecipientsLimitsEnabled
        {
            get { return recipientsLimitsEnabled; }
            set { recipientsLimitsEnabled = value; }
        }
    }
}
