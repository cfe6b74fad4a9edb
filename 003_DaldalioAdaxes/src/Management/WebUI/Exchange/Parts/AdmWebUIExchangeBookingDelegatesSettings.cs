/*
 * Holds three booking-delegate display switches. Each is a bool stored by XmlSerializer as a
 * like-named attribute and stays false unless set or loaded.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [Serializable]
    public class AdmWebUIExchangeBookingDelegatesSettings : IAdmWebUIExchangeBookingDelegatesSettings
    {
        /// <summary>
        /// A missing attribute on load leaves its switch false. Changing an attribute string stops
        /// existing XML from filling that switch.
        /// </summary>
        private bool delegatesEnabled;
        private bool bookingRequestsEnabled;
        private bool outOfPolicyRequestsEnabled;

        [XmlAttribute("delegatesEnabled")]
        public bool DelegatesEnabled
        {
            get { return delegatesEnabled; }
            set { delegatesEnabled = value; }
        }

        [XmlAttribute("bookingRequestsEnabled")]
        public bool BookingRequestsEnabled
        {
            get { return bookingRequestsEnabled; }
            set { bookingRequestsEnabled = value; }
        }

        [XmlAttribute("outOfPolicyRequestsEnabled")]
        public bool OutOfPolicyRequestsEnabled
        {
            get { return outOfPolicyRequestsEnabled; }
            set { outOfPolicyRequestsEnabled = value; }
        }
    }
}
