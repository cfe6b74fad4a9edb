/*
 * Loads and saves the SMS sending configuration kept as attributes of an IAdmTop object. Load
 * fetches a fixed list of attributes in one GetInfoEx call and reads each through
 * GetAttributeValue, with a default when a value is absent. It then builds an email, HTTP or
 * unknown gateway object. Save writes the common settings and passes the gateway to the writer
 * that matches its GatewayType. HTTP settings are validated before any of their attributes are
 * written. A GET gateway without headers also has its URL copied into adm-SmsEmailTo, the
 * attribute Load checks first.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Mime;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
    [Guid("4FAA0771-73DA-4631-AF3A-BEC13F45CEE9")]
    [ProgId("Adaxes.AdmSendSmsSettings")]
    [ComVisible(true)]
    [Serializable]
    public class AdmSendSmsSettings : IAdmSendSmsSettings
    {
        internal const string HttpPrefix = "http://";
        internal const string HttpsPrefix = "https://";
        /// <summary>
        /// SplitHttpHeaders splits on this character alone, so with CRLF line ends the carriage
        /// return stays at the end of each line.
        /// </summary>
        private const string headersSeparator = "\n";
        /// <summary>
        /// Becomes MessageMaxLength when adm-SmsMessageMaxLength is absent or empty.
        /// </summary>
        private const int maxSmsLength = 160;
        private const int PropertyNotFoundError = unchecked((int)0x8000500D);

        private bool enabled;
        private string mobileNumberProperty;
        private int messageMaxLength;
        /// <summary>
        /// Starts as an email gateway with null fields, so GatewaySettings is non-null before Load
        /// runs and Save always has a type to switch on.
        /// </summary>
        private IAdmSendSmsGatewaySettings gatewaySettings = new AdmSendSmsEmailGatewaySettings();

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public string MobileNumberProperty
        {
            // A null name reads as empty, and Save writes an empty name as null.
            get { return mobileNumberProperty ?? string.Empty; }
            set { mobileNumberProperty = value; }
        }

        public int MessageMaxLength
        {
            get { return messageMaxLength; }
            set
            {
                // Zero and negative values are rejected here. Load assigns the field directly, so
                // a stored value does not pass through this check.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                messageMaxLength = value;
            }
        }

        public IAdmSendSmsGatewaySettings GatewaySettings
        {
            get { return gatewaySettings; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                gatewaySettings = value;
            }
        }

        /// <summary>
        /// Replaces every field, including the gateway object, from the object's attributes, so
        /// unsaved changes to GatewaySettings are dropped.
        /// </summary>
        public void Load(IAdmTop admObjArg)
        {
            if (admObjArg == null)
            {
                throw new ArgumentNullException("admObjArg");
            }

            string[] propNames = new []
            {
                "adm-Enabled",
                "adm-SmsEmailTo",
                "adm-SmsEmailFrom",
                "adm-SmsEmailSubject",
                "adm-SmsEmailBody",
                "adm-SmsGatewayType",
                "adm-SmsHttpUrl",
                "adm-SmsHttpMethod",
                "adm-SmsHttpHeader",
                "adm-SmsHttpBody",
                "adm-SmsHttpBodyEscaping",
                "adm-SmsHttpSkipResponseParsing",
                "adm-MobileNumberPropertyName",
                "adm-SmsMessageMaxLength"
            };

            // Loads these attributes into the property cache that the reads below use, so an
            // attribute newly read in Load belongs in propNames.
            admObjArg.GetInfoEx(propNames, 0);

            IADsPropertyList propertyList = (IADsPropertyList)admObjArg;

            // Absent values default to enabled, the property name mobile and a length of 160.
            enabled = GetAttributeValue(propertyList, "adm-Enabled", true);
            
            mobileNumberProperty = GetAttributeValue(propertyList, "adm-MobileNumberPropertyName", "mobile");


            messageMaxLength = GetAttributeValue(propertyList, "adm-SmsMessageMaxLength", maxSmsLength);

            gatewaySettings = GetGatewaySettings(propertyList);
        }

        /// <summary>
        /// Only calls Put for each value. Committing the property cache afterwards is left to the
        /// caller.
        /// </summary>
        public void Save(IAdmTop admObjArg)
        {
            if (admObjArg == null)
            {
                throw new ArgumentNullException("admObjArg");
            }

            admObjArg.Put("adm-Enabled", enabled);
            // An empty name is written as null, not as an empty string.
            admObjArg.Put("adm-MobileNumberPropertyName",
                string.IsNullOrEmpty(mobileNumberProperty) ? null : mobileNumberProperty);

            admObjArg.Put("adm-SmsMessageMaxLength", messageMaxLength);
           
            // A gateway whose type is neither email nor HTTP, such as
            // AdmSendSmsUnknownGatewaySettings, matches no case, so none of its gateway attributes
            // are written. The casts require an email or HTTP type to implement the matching
            // interface.
            switch (gatewaySettings.GatewayType)
            {
                case ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_EMAIL:
                    {
                        SetEmailGatewaySettings(admObjArg, (IAdmSendSmsEmailGatewaySettings)gatewaySettings);
                        break;
                    }

                case ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_HTTP:
                    {
                        SetHttpGatewaySettings(admObjArg, (IAdmSendSmsHttpGatewaySettings)gatewaySettings);
                        break;
                    }
            }
        }

        internal static string[] SplitHttpHeaders(string str)
        {
            // Example: "A: 1\n\nB: 2" gives two entries, "A: 1" and "B: 2", because empty entries
            // are dropped.
            return str.Split(new [] { headersSeparator }, StringSplitOptions.RemoveEmptyEntries);
        }
        
        private static IAdmSendSmsGatewaySettings GetGatewaySettings(IADsPropertyList propertyList)
        {
            string emailTo = GetAttributeValue(propertyList, "adm-SmsEmailTo", string.Empty);
            if (!string.IsNullOrEmpty(emailTo))
            {
                if (emailTo.StartsWith(HttpPrefix, StringComparison.OrdinalIgnoreCase)
                    || emailTo.StartsWith(HttpsPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the URL is restored, so the method is GET and the other HTTP fields
                    // take the URL-only constructor's defaults.
                    return new AdmSendSmsHttpGatewaySettings(emailTo);
                }
                else
                {
                    return GetEmailGatewaySettings(propertyList, emailTo);
                }
            }

            // The nullable default separates an absent type from any stored number.
            int? gatewayType = GetAttributeValue<int?>(propertyList, "adm-SmsGatewayType", null);

            if (gatewayType.HasValue)
            {
                switch ((ADM_SMSGATEWAYTYPE_ENUM)gatewayType.Value)
                {
                    case ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_EMAIL:
                        return GetEmailGatewaySettings(propertyList, emailTo);
                    case ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_HTTP:
                        return GetHttpGatewaySettings(propertyList);
                    default:
                        // Any other stored number yields an unknown gateway instead of an error.
                        return new AdmSendSmsUnknownGatewaySettings();
                }
            }

            // Used when neither attribute is set; emailTo is null or empty at this point.
            return GetEmailGatewaySettings(propertyList, emailTo);
        }

        private static IAdmSendSmsGatewaySettings GetEmailGatewaySettings(IADsPropertyList propertyList, string emailTo)
        {
            // Missing texts become empty strings, not null.
            string emailFrom = GetAttributeValue(propertyList, "adm-SmsEmailFrom", string.Empty);
            string emailSubject = GetAttributeValue(propertyList, "adm-SmsEmailSubject", string.Empty);
            string emailBody = GetAttributeValue(propertyList, "adm-SmsEmailBody", string.Empty);

            return new AdmSendSmsEmailGatewaySettings(emailTo, emailFrom, emailSubject, emailBody);
        }

        private static IAdmSendSmsGatewaySettings GetHttpGatewaySettings(IADsPropertyList propertyList)
        {
            string httpUrl = GetAttributeValue(propertyList, "adm-SmsHttpUrl", string.Empty);
            // Enums are stored as integers. A missing method defaults to GET and a missing
            // escaping value defaults to none.
            ADM_HTTP2SMSGATEWAYMETHOD_ENUM httpMethod = (ADM_HTTP2SMSGATEWAYMETHOD_ENUM)GetAttributeValue(propertyList, "adm-SmsHttpMethod", (int)ADM_HTTP2SMSGATEWAYMETHOD_ENUM.ADM_SMS2HTTPGATEWAYMETHOD_GET);
            string httpHeaders = GetAttributeValue(propertyList, "adm-SmsHttpHeader", string.Empty);
            string httpBody = GetAttributeValue(propertyList, "adm-SmsHttpBody", string.Empty);
            ADM_HTTP2SMSGATEWAYESCAPING_ENUM httpBodyEscaping = (ADM_HTTP2SMSGATEWAYESCAPING_ENUM)GetAttributeValue(propertyList, "adm-SmsHttpBodyEscaping", (int)ADM_HTTP2SMSGATEWAYESCAPING_ENUM.ADM_SMS2HTTPGATEWAYESCAPING_NONE);
            bool skipParseResponse = GetAttributeValue(propertyList, "adm-SmsHttpSkipResponseParsing", false);

            return new AdmSendSmsHttpGatewaySettings(httpUrl, httpMethod, httpHeaders, httpBody, httpBodyEscaping, skipParseResponse);
        }

        private static void SetEmailGatewaySettings(IAdmTop admObj, IAdmSendSmsEmailGatewaySettings value)
        {
            admObj.Put("adm-SmsGatewayType", (int)ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_EMAIL);

            admObj.Put("adm-SmsEmailTo", string.IsNullOrEmpty(value.To) ? null : value.To);
            admObj.Put("adm-SmsEmailFrom", string.IsNullOrEmpty(value.From) ? null : value.From);
            admObj.Put("adm-SmsEmailSubject", string.IsNullOrEmpty(value.Subject) ? null : value.Subject);
            admObj.Put("adm-SmsEmailBody", string.IsNullOrEmpty(value.Body) ? null : value.Body);
        }

        private static void SetHttpGatewaySettings(IAdmTop admObj, IAdmSendSmsHttpGatewaySettings valueArg)
        {
            // Trimming first means an all-space URL is rejected as empty, and leading spaces do
            // not fail the prefix check. The trimmed form is what gets stored.
            string url = valueArg.Url == null ? null : valueArg.Url.Trim();

            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorPropertyCannotBeEmptyTemplate, "Url"));
            }

            if (!url.StartsWith(HttpPrefix, StringComparison.OrdinalIgnoreCase)
                && !url.StartsWith(HttpsPrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorPropValueNotStartTemplate, "Url", HttpPrefix, HttpsPrefix));
            }

            // All checks run before the first Put, so invalid input throws without writing any
            // attribute.
            EnsureEncodingValid(valueArg.Headers);

            admObj.Put("adm-SmsGatewayType", (int)ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_HTTP);

            admObj.Put("adm-SmsHttpUrl", url);
            admObj.Put("adm-SmsHttpMethod", (int)valueArg.Method);
            admObj.Put("adm-SmsHttpHeader", string.IsNullOrEmpty(valueArg.Headers) ? null : valueArg.Headers);
            admObj.Put("adm-SmsHttpBody", string.IsNullOrEmpty(valueArg.Body) ? null : valueArg.Body);
            admObj.Put("adm-SmsHttpBodyEscaping", (int)valueArg.BodyEscaping);
            admObj.Put("adm-SmsHttpSkipResponseParsing", valueArg.SkipResponseParsing);

            //GET request with no headers equals email GW
            if (valueArg.Method == ADM_HTTP2SMSGATEWAYMETHOD_ENUM.ADM_SMS2HTTPGATEWAYMETHOD_GET
                && string.IsNullOrEmpty(valueArg.Headers))
            {
                // Lets Load, which reads adm-SmsEmailTo first, recognise this gateway as HTTP from
                // the URL alone.
                admObj.Put("adm-SmsEmailTo", url);
            }
            else
            {
                // With a method other than GET, or with headers, the attribute is cleared so Load
                // falls through to adm-SmsGatewayType and the full HTTP attributes.
                admObj.Put("adm-SmsEmailTo", null);
            }
        }

        /// <summary>
        /// Returns without error for empty headers, a missing or unparseable Content-Type, or a
        /// Content-Type without a charset. It throws only when Encoding.GetEncoding rejects the
        /// charset name.
        /// </summary>
        private static void EnsureEncodingValid(string headers)
        {
            if (string.IsNullOrEmpty(headers))
            {
                return;
            }

            string[] separatedHeaders = SplitHttpHeaders(headers);

            WebHeaderCollection webHeaders = new WebHeaderCollection();

            foreach (string header in separatedHeaders)
            {
                try
                {
                    // Lines that WebHeaderCollection refuses are skipped, because only
                    // Content-Type matters here.
                    webHeaders.Add(header);
                }
                catch(Exception)
                {
                    /*
                     * Might be invalid header, but should not affect parsing
                     * check as we are looking only for content type header
                     */
                }
            }

            string contentTypeHeader = webHeaders[HttpResponseHeader.ContentType];

            if (string.IsNullOrEmpty(contentTypeHeader))
            {
                return;
            }

            ContentType contentType;
            try
            {
                contentType = new ContentType(contentTypeHeader);
            }
            catch (Exception)
            {
                // An unparseable Content-Type value is not reported as an error here.
                return;
            }

            if (string.IsNullOrEmpty(contentType.CharSet))
            {
                return;
            }

            try
            {
                //check for encoding support
                Encoding.GetEncoding(contentType.CharSet);
            }
            catch (ArgumentException)
            {
                // Turns the ArgumentException that GetEncoding raises for an unknown name into a
                // message that names the charset.
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCharsetNotSupportedTemplate, contentType.CharSet));
            }
        }

        private static T GetAttributeValue<T>(IADsPropertyList propertyList, string attributeName, T defaultValue)
        {
            try
            {
                // An empty result gives the default, just like a missing property. When several
                // values exist, only the first is returned.
                T[] values = AdsPropertyEntry.ExtractRawValues<T>((IADsPropertyEntry)propertyList.Item(attributeName));
                return values.Length == 0 ? defaultValue : values[0];
            }
            catch (COMException ex)
            {
                // Only the COM error code held in PropertyNotFoundError becomes the default; any
                // other COM failure is rethrown to the caller.
                if (ex.ErrorCode == PropertyNotFoundError)
                {
                    return defaultValue;
                }
                throw;
            }
        }
    }
}
