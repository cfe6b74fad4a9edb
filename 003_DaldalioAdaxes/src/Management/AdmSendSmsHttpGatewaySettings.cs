/*
 * Holds the URL, method, headers, body, body escaping and response-parsing flag of an SMS gateway
 * that sends messages over HTTP. It is exposed to COM under a fixed GUID and ProgID. GatewayType
 * always reports the HTTP type. AdmSendSmsSettings.Save validates these values and writes them,
 * and Load rebuilds them through one of the two value-taking constructors.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
    [Guid("4649DB3F-50EE-4E34-B6CA-90078C52DCCF")]
    [ProgId("Adaxes.AdmSendSmsHttpGatewaySettings")]
    [ComVisible(true)]
    [Serializable]
    public class AdmSendSmsHttpGatewaySettings : IAdmSendSmsHttpGatewaySettings
    {
        private string url;
        private ADM_HTTP2SMSGATEWAYMETHOD_ENUM method;
        private string headers;
        private string body;
        private ADM_HTTP2SMSGATEWAYESCAPING_ENUM bodyEscaping;
        private bool skipResponseParsing;

        public AdmSendSmsHttpGatewaySettings()
        {
        }

        /// <summary>
        /// Sets only the URL and method GET; headers and body stay null, escaping keeps the enum's
        /// default value and SkipResponseParsing is false. Load uses this constructor when
        /// adm-SmsEmailTo holds a URL.
        /// </summary>
        public AdmSendSmsHttpGatewaySettings(string url)
        {
            this.url = url;
            method = ADM_HTTP2SMSGATEWAYMETHOD_ENUM.ADM_SMS2HTTPGATEWAYMETHOD_GET;
        }

        public AdmSendSmsHttpGatewaySettings(string url,
            ADM_HTTP2SMSGATEWAYMETHOD_ENUM method,
            string headers,
            string body,
            ADM_HTTP2SMSGATEWAYESCAPING_ENUM bodyEscaping,
            bool skipResponseParsing)
        {
            this.url = url;
            this.method = method;
            this.headers = headers;
            this.body = body;
            this.bodyEscaping = bodyEscaping;
            this.skipResponseParsing = skipResponseParsing;
        }

        public ADM_SMSGATEWAYTYPE_ENUM GatewayType
        {
            get { return ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_HTTP; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public ADM_HTTP2SMSGATEWAYMETHOD_ENUM Method
        {
            get { return method; }
            set { method = value; }
        }

        /// <summary>
        /// Newline-separated header lines, split by AdmSendSmsSettings.SplitHttpHeaders. Before
        /// saving, only the charset of a Content-Type line is checked.
        /// </summary>
        public string Headers
        {
            get { return headers; }
            set { headers = value; }
        }

        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        public ADM_HTTP2SMSGATEWAYESCAPING_ENUM BodyEscaping
        {
            get { return bodyEscaping; }
            set { bodyEscaping = value; }
        }

        public bool SkipResponseParsing
        {
            get { return skipResponseParsing; }
            set { skipResponseParsing = value; }
        }
    }
}
