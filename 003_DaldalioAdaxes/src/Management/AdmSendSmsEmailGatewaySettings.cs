/*
 * Holds the To, From, Subject and Body texts of an SMS gateway that sends messages by email. It is
 * exposed to COM under a fixed GUID and ProgID, and GatewayType always reports the email type.
 * AdmSendSmsSettings.Save uses that type to pick the writer that stores these four texts, writing
 * empty ones as null.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
    [Guid("CA828D48-1875-440A-B058-3423B02FA0AA")]
    [ProgId("Adaxes.AdmSendSmsEmailGatewaySettings")]
    [ComVisible(true)]
    [Serializable]
    public class AdmSendSmsEmailGatewaySettings : IAdmSendSmsEmailGatewaySettings
    {
        private string to;
        private string from;
        private string subject;
        private string body;

        /// <summary>
        /// Leaves all four texts null. AdmSendSmsSettings uses this constructor for its initial
        /// gateway.
        /// </summary>
        public AdmSendSmsEmailGatewaySettings()
        {
        }

        public AdmSendSmsEmailGatewaySettings(string to, string from, string subject, string body)
        {
            this.to = to;
            this.from = from;
            this.subject = subject;
            this.body = body;
        }

        public ADM_SMSGATEWAYTYPE_ENUM GatewayType
        {
            get { return ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_EMAIL; }
        }

        public string To
        {
            get { return to; }
            set { to = value; }
        }

        public string From
        {
            get { return from; }
            set { from = value; }
        }

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        public string Body
        {
            get { return body; }
            set { body = value; }
        }
    }
}
