/*
 * Sends an SMS through the gateway set up in the backend SMS settings container. The constructor
 * loads those settings once, keeps the mobile-number property name and the maximum message length,
 * and picks one strategy by gateway type: e-mail, HTTP, or a strategy whose SendCore always
 * throws. Each send goes through the base Send, which checks that sending is possible, normalizes
 * the number and truncates the text. It then calls the strategy's SendCore with a per-call
 * SendSmsContext that holds the shared warnings list, the value-reference helper and the trace
 * record. Send writes the trace record on both success and failure, and assigns the warnings
 * gathered so far to the out parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.Tracing;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Every ISmsSender member delegates to the strategy chosen at construction. Settings are read
    /// only in the constructor, so an instance keeps the values it saw then and does not see later
    /// changes.
    /// </summary>
    internal class SmsSender : ISmsSender
    {
        /// <summary>
        /// Assigned once in the constructor; the switch there has a default branch, so it is never
        /// left unassigned.
        /// </summary>
        private readonly SendSmsStrategy strategy;
        private readonly string mobileNumberPropertyName;
        /// <summary>
        /// The strategy gets its own copy for truncation in Send; this field only backs the
        /// MessageMaxLength property.
        /// </summary>
        private readonly int messageMaxLength;

        /// <summary>
        /// Passed to BackendInfo.GetContainerPath to find the settings object that both the
        /// constructor and IsSmsSettingsConfigured bind to.
        /// </summary>
        private const string smsSettingsContainerName = "SmsSettings";
        private const string enabledPropertyName = "adm-Enabled";
        /// <summary>
        /// Custom value names under which gateway templates (URL, headers, body, e-mail fields) can
        /// reference the normalized number and the possibly truncated text; see
        /// CreateCustomDataRetriever.
        /// </summary>
        private const string mobileNumberValueName = "adm-MobileNumber";
        private const string smsTextValueName = "adm-SmsText";

        /// <summary>
        /// Uses the shared factory instances and the default tracer; the chain ends in the
        /// three-argument constructor, which reads the backend settings.
        /// </summary>
        public SmsSender()
            : this(MailerFactory.Instance, WebClientFactory.Instance, SmsSenderTracerFactory.GetInstance())
        { }

        public SmsSender(IMailerFactory mailerFactory, IWebClientFactory webClientFactory)
            : this(mailerFactory, webClientFactory, SmsSenderTracerFactory.GetInstance())
        { }

        /// <summary>
        /// Binds to the settings container, loads the SMS settings and builds the strategy. All
        /// reading happens here, so construction fails if binding or loading throws.
        /// </summary>
        internal SmsSender(IMailerFactory mailerFactory, IWebClientFactory webClientFactory, ITracer tracer)
        {
            // Unlike IsSmsSettingsConfigured, this call passes no list of requested properties.
            IAdmObject settingsObj = AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath(smsSettingsContainerName), null, false, null);
            IAdmSendSmsSettings settings = new AdmSendSmsSettings();
            settings.Load(settingsObj);

            this.mobileNumberPropertyName = settings.MobileNumberProperty;
            this.messageMaxLength = settings.MessageMaxLength;
            IAdmSendSmsGatewaySettings gatewaySettings = settings.GatewaySettings;
            bool enabled = settings.Enabled;

            switch (gatewaySettings.GatewayType)
            {
                case ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_EMAIL:
                    // The e-mail strategy gets one mailer, created now and reused for every send
                    // from this instance. The HTTP strategy gets the factory instead and asks it
                    // for a client on each send.
                    this.strategy = new EmailSendSmsStrategy(enabled, this.messageMaxLength, (IAdmSendSmsEmailGatewaySettings)gatewaySettings, mailerFactory.Create(), tracer);
                    break;
                case ADM_SMSGATEWAYTYPE_ENUM.ADM_SMSGATEWAYTYPE_HTTP:
                    this.strategy = new HttpSendSmsStrategy(enabled, this.messageMaxLength, (IAdmSendSmsHttpGatewaySettings)gatewaySettings, webClientFactory, tracer);
                    break;
                // Unknown gateway types still construct. The failure is deferred to Send, so for
                // them ThrowIfCannotSendSms reports only the enabled flag.
                default:
                    this.strategy = new NotSupportedSendSmsStrategy(enabled, this.messageMaxLength, tracer);
                    break;
            }
        }

        #region ISmsSender Members

        public string MobileNumberPropertyName => this.mobileNumberPropertyName;

        /// <summary>
        /// True only for the e-mail strategy, which needs an SMTP server to deliver the message.
        /// </summary>
        public bool SmtpRequired => this.strategy.SmtpRequired;

        public int MessageMaxLength => this.messageMaxLength;

        /// <summary>
        /// Returns the gateway response text. For the e-mail gateway this is always null. For HTTP
        /// it can be null if decoding the response failed.
        /// </summary>
        public string Send(string mobileNumberArg, string smsTextArg, IAdmObject admObject, out string[] warnings)
        {
            return this.strategy.Send(mobileNumberArg, smsTextArg, admObject, out warnings);
        }

        public void ThrowIfCannotSendSms()
        {
            this.strategy.ThrowIfCannotSendSms();
        }

        #endregion

        /// <summary>
        /// Requests only the enabled attribute instead of loading all SMS settings as the
        /// constructor does. The result reflects that flag alone, not whether a gateway is usable.
        /// </summary>
        public static bool IsSmsSettingsConfigured()
        {
            var settingsContainerPath = BackendInfo.GetContainerPath(smsSettingsContainerName);
            var requestedPropNames = new[] { enabledPropertyName };
            var settingsObj = AdmObjectBinder.BindToObject(settingsContainerPath, null, false, requestedPropNames);
            var enabled = AdsiHelper.GetAttributeValue<bool>(settingsObj, enabledPropertyName, true, false);
            return enabled;
        }

        /// <summary>
        /// Removes parentheses, dots, hyphens and spaces anywhere, then one leading plus sign.
        /// Example: "+1 (23) 45-67.89" becomes "+123456789" after the first pass and "123456789"
        /// after the second. The order matters: in " +12" the space goes first, so the plus is
        /// leading when the second pattern runs. A plus sign elsewhere in the string is kept.
        /// </summary>
        internal static string StripSpacerChars(string mobileNumber)
        {
            var result = Regex.Replace(mobileNumber, @"[\(\)\.\-\ ]", string.Empty);
            result = Regex.Replace(result, @"^\+", string.Empty);
            return result;
        }

        /// <summary>
        /// Rejects only null or empty input. After StripSpacerChars this catches a number made
        /// solely of spacer characters, such as "( - )" or "+".
        /// </summary>
        internal static void ValidateMobileNumber(string mobileNumber)
        {
            if (string.IsNullOrEmpty(mobileNumber))
            {
                throw new FormatException(Strings.ErrorInvalidMobilePhoneEmpty);
            }
        }

        /// <summary>
        /// Exposes the two values under adm-MobileNumber and adm-SmsText for value-reference
        /// resolution. When the target is a URL, JSON or XML, callers pass values that are already
        /// escaped.
        /// </summary>
        internal static CustomPropertyValueRetriever CreateCustomDataRetriever(string mobileNumber, string smsText)
        {
            var customDataRetriever = new CustomPropertyValueRetriever();
            customDataRetriever.AddCustomValue(mobileNumberValueName, mobileNumber);
            customDataRetriever.AddCustomValue(smsTextValueName, smsText);
            return customDataRetriever;
        }

        #region SendSmsStrategy

        /// <summary>
        /// Each gateway kind derives from this template. Send holds the shared validation,
        /// truncation, tracing and warning handling; subclasses supply SendCore and may add checks
        /// to ThrowIfCannotSendSms.
        /// </summary>
        private abstract class SendSmsStrategy
        {
            private readonly bool enabled;
            private readonly int messageMaxLength;
            private readonly ITracer tracer;
            /// <summary>
            /// Label written into each trace record to name the gateway kind, such as "email" or
            /// "HTTP".
            /// </summary>
            private readonly string traceStrategy;

            public abstract bool SmtpRequired { get; }

            protected SendSmsStrategy(bool enabled, int messageMaxLength, ITracer tracer, string traceStrategy)
            {
                this.enabled = enabled;
                this.messageMaxLength = messageMaxLength;
                this.tracer = tracer;
                this.traceStrategy = traceStrategy;
            }

            /// <summary>
            /// The steps run in this order: capability check, number check, text check with
            /// truncation, then SendCore. The trace record is created only after validation, so
            /// argument errors thrown earlier are not written to the trace.
            /// </summary>
            public string Send(string mobileNumberArg, string smsTextArg, IAdmObject admObject, out string[] warnings)
            {
                // Runs before the argument checks, so a disabled sender or incomplete gateway is
                // reported even when the arguments are also bad.
                ThrowIfCannotSendSms();

                // Passed to SendCore through the context, so warnings from reference resolution
                // land in the same list as the truncation warning.
                List<string> allWarnings = new List<string>();

                // mobile number
                if (string.IsNullOrEmpty(mobileNumberArg))
                {
                    throw new ArgumentException(Strings.ErrorCantSendSmsNoMobileNumbersSpecified, nameof(mobileNumberArg));
                }
                // Emptiness is checked twice: on the raw argument above, and on the stripped
                // result in ValidateMobileNumber. The two differ when the argument holds only
                // spacer characters.
                string mobileNumber = StripSpacerChars(mobileNumberArg);
                ValidateMobileNumber(mobileNumber);

                // sms text
                if (string.IsNullOrEmpty(smsTextArg))
                {
                    throw new ArgumentException(Strings.ErrorCantSendSmsEmptyText, nameof(smsTextArg));
                }
                string smsText = smsTextArg;
                // With a maximum of 160 and a 200-character text, the first 160 characters are
                // kept and a warning naming 160 is added. The send still goes ahead.
                if (smsText.Length > this.messageMaxLength)
                {
                    smsText = smsText.Substring(0, this.messageMaxLength);
                    string msg = string.Format(CultureInfo.CurrentCulture, Strings.WarningSmsSenderMessageTruncatedTemplate,
                        this.messageMaxLength);
                    allWarnings.Add(msg);
                }

                // Created per call with the templates for invalid references and for settings that
                // resolve to empty. Every resolution made by the strategy during this send shares
                // it.
                var valueRefHelper = new ValueReferencesHelper(
                    Strings.ErrorInvalidReferenceInSmsSettingsTemplate, Strings.ErrorInvalidReferencesInSmsSettingsTemplate,
                    Strings.ErrorEmptySmsSettingAfterResolvingReferencesTemplate);
                // The trace holds the normalized number and the text after truncation, not the raw
                // arguments.
                var traceRecord = new SmsTraceRecord(this.traceStrategy, mobileNumber, smsText);

                // The context shares the same warnings list and trace record, so SendCore's
                // additions are visible here afterwards.
                SendSmsContext sendSmsContext = new SendSmsContext(mobileNumber, smsText, admObject, valueRefHelper, allWarnings, traceRecord);
                try
                {
                    SendCore(sendSmsContext);
                    // Response may still be null here, as with the e-mail gateway, which never
                    // sets it.
                    traceRecord.SetResponse(sendSmsContext.Response);
                    traceRecord.SetSuccessResult();
                    return sendSmsContext.Response;
                }
                catch (Exception ex)
                {
                    // Records any response SendCore stored before failing, so a gateway reply that
                    // ParseResult turned into an error is still traced.
                    traceRecord.SetResponse(sendSmsContext.Response);
                    // don't override result set by HttpSendSmsStrategy
                    if (traceRecord.OperationResult == null)
                    {
                        // Any other failure, including UnwillingToPerformException from response
                        // parsing, is recorded here and then rethrown unchanged.
                        traceRecord.SetResult(ex, false);
                    }
                    throw;
                }
                finally
                {
                    // Runs on both paths, so the warnings collected up to the point of failure are
                    // assigned, and the trace is written after its result and response are set.
                    warnings = allWarnings.ToArray();
                    this.tracer.WriteRecord(traceRecord);
                }
            }

            /// <summary>
            /// The base check covers only the enabled flag; overrides call it first and then add
            /// gateway-specific checks.
            /// </summary>
            public virtual void ThrowIfCannotSendSms()
            {
                if (!this.enabled)
                {
                    throw new InvalidOperationException(ManagementStrings.SmsNotEnabled);
                }
            }

            protected abstract void SendCore(SendSmsContext context);

            /// <summary>
            /// Builds the context that expands references in gateway templates. When admObject is
            /// null, the custom values are the only source. Otherwise a composite is built with the
            /// custom retriever listed before the object's own properties.
            /// </summary>
            protected static ResolveValueReferenceContext CreateResolveValueReferenceContext(IPropertyValueRetriever customPropertyRetriever, IAdmObject admObject)
            {
                // Aliases are taken from the shared cache on each call, so every send uses the
                // cache's current contents.
                PlainPropertyAliasResolver propAliasResolver = new PlainPropertyAliasResolver(AttributeAliasCache.Instance.GetAttributeAliases());
                IPropertyValueRetriever compositePropValueRetriever;
                if (admObject == null)
                {
                    compositePropValueRetriever = customPropertyRetriever;
                }
                else
                {
                    AdmObjectPropertyValueRetriever admObjectPropRetriever = new AdmObjectPropertyValueRetriever(admObject);
                    compositePropValueRetriever = new CompositePropertyValueRetriever(new IPropertyValueRetriever[] { customPropertyRetriever, admObjectPropRetriever });
                }
                ServiceSchemaPropertySyntaxDetector propSyntaxDetector = new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);
                return new ResolveValueReferenceContext(propAliasResolver, compositePropValueRetriever, propSyntaxDetector);
            }
        }

        #endregion

        #region EmailSendSmsStrategy

        /// <summary>
        /// Sends the SMS as an e-mail through the mailer; the To, From, Subject and Body fields are
        /// templates from the gateway settings, resolved on each send.
        /// </summary>
        private class EmailSendSmsStrategy : SendSmsStrategy
        {
            private readonly IMailer mailer;
            private readonly IAdmSendSmsEmailGatewaySettings gatewaySettings;

            public EmailSendSmsStrategy(bool enabled, int messageMaxLength, IAdmSendSmsEmailGatewaySettings gatewaySettings,
                IMailer mailer, ITracer tracer)
                : base(enabled, messageMaxLength, tracer, "email")
            {
                this.gatewaySettings = gatewaySettings;
                this.mailer = mailer;
            }

            public override bool SmtpRequired => true;

            /// <summary>
            /// Checks the raw To template, not its resolved value, so a template that resolves to
            /// an empty string is not caught here.
            /// </summary>
            public override void ThrowIfCannotSendSms()
            {
                base.ThrowIfCannotSendSms();
                if (string.IsNullOrEmpty(gatewaySettings.To))
                {
                    throw new InvalidOperationException(ManagementStrings.SmsEmailToNotSpecified);
                }
                // Also fails when the mailer reports that no SMTP server is set, which matches
                // SmtpRequired being true.
                mailer.ThrowIfSmtpServerNotSpecified();
            }

            protected override void SendCore(SendSmsContext context)
            {
                // One resolution context serves all four fields. Its custom values are the raw
                // number and text, without URL, JSON or XML escaping.
                var resultCtx = CreateResolveValueReferenceContext(
                    CreateCustomDataRetriever(context.MobileNumber, context.SmsText), context.AdmObject);

                // Each field is resolved only when its template is non-empty. An empty template
                // yields an empty string without using the helper, so it adds no warnings.
                string to = string.Empty;
                if (!string.IsNullOrEmpty(gatewaySettings.To))
                {
                    to = context.ValueRefHelper.ResolveValueReference(gatewaySettings.To, resultCtx);
                    // Copies the warnings the helper reports after this resolution into the shared
                    // list; the same step follows each of the four fields.
                    if (context.ValueRefHelper.Warnings.Length > 0)
                    {
                        context.AllWarnings.AddRange(context.ValueRefHelper.Warnings);
                    }
                }
                string from = string.Empty;
                if (!string.IsNullOrEmpty(gatewaySettings.From))
                {
                    from = context.ValueRefHelper.ResolveValueReference(gatewaySettings.From, resultCtx);
                    if (context.ValueRefHelper.Warnings.Length > 0)
                    {
                        context.AllWarnings.AddRange(context.ValueRefHelper.Warnings);
                    }
                }
                string subject = string.Empty;
                if (!string.IsNullOrEmpty(gatewaySettings.Subject))
                {
                    subject = context.ValueRefHelper.ResolveValueReference(gatewaySettings.Subject, resultCtx);
                    if (context.ValueRefHelper.Warnings.Length > 0)
                    {
                        context.AllWarnings.AddRange(context.ValueRefHelper.Warnings);
                    }
                }
                string body = string.Empty;
                if (!string.IsNullOrEmpty(gatewaySettings.Body))
                {
                    body = context.ValueRefHelper.ResolveValueReference(gatewaySettings.Body, resultCtx);
                    if (context.ValueRefHelper.Warnings.Length > 0)
                    {
                        context.AllWarnings.AddRange(context.ValueRefHelper.Warnings);
                    }
                }

                // The trace stores the resolved values just before sending, so a mailer failure is
                // traced with the exact message that was attempted.
                context.TraceRecord.SetEmailRequest(to, from, subject, body);
                // SendCore sets no Response, so Send returns null for this gateway.
                this.mailer.Send(
                    to, subject, body, string.Empty, from);
            }
        }

        #endregion

        #region HttpSendSmsStrategy

        /// <summary>
        /// Strategy for sending sms via HTTP gateway
        /// </summary>
        private class HttpSendSmsStrategy : SendSmsStrategy
        {
            private readonly IAdmSendSmsHttpGatewaySettings gatewaySettings;
            private readonly IWebClientFactory webClientFactory;
            /// <summary>
            /// Fallback encoding for request bodies with no escaping and for responses whose
            /// Content-Type has no charset.
            /// </summary>
            private const string defaultEncodingName = "ISO-8859-1";
            private const string textXmlMimeType = "text/xml";
            private const string applicationXmlMimeType = "application/xml";
            private const string applicationJsonMimeType = "application/json";
            private const string applicationUrlencoded = "application/x-www-form-urlencoded";
            /// <summary>
            /// Message identifiers passed to Logger.Log, one for a decoded response and one for a
            /// failure while decoding it.
            /// </summary>
            private const int smsSentLogMessageId = 1802;
            private const int smsResponseParseErrorLogMessageId = 1803;

            /// <summary>
            /// Candidate names for an error field, tried in this order in both JSON and XML
            /// responses. The first name that yields a value wins, so "errorMessage" takes
            /// precedence over "error".
            /// </summary>
            private static readonly string[] errorMessageNames = new string[]
            { "errorMessage", "errorMsg", "errMsg", "error", "err"};

            public HttpSendSmsStrategy(bool enabled, int messageMaxLength, IAdmSendSmsHttpGatewaySettings gatewaySettings,
                IWebClientFactory webClientFactory, ITracer tracer)
                : base(enabled, messageMaxLength, tracer, "HTTP")
            {
                this.gatewaySettings = gatewaySettings;
                this.webClientFactory = webClientFactory;
            }

            public override bool SmtpRequired => false;

            /// <summary>
            /// Builds the URL and headers and copies the headers onto a client. It then issues a
            /// GET without a body, or a POST, PUT or PATCH with one. ParseResult decodes the
            /// response and can throw UnwillingToPerformException when the gateway reports an
            /// error.
            /// </summary>
            protected override void SendCore(SendSmsContext context)
            {
                try
                {
                    // The URL and headers are resolved before any client is created, so a
                    // reference error in them fails before a request is made.
                    string url = BuildUrl(context.MobileNumber, context.SmsText, context.AdmObject, context.ValueRefHelper, context.AllWarnings);
                    string[] requestHeaders = BuildHeaders(context.MobileNumber, context.SmsText, context.AdmObject, context.ValueRefHelper, context.AllWarnings);
                    // The factory is asked for a client on each send; this class keeps no client
                    // between sends.
                    IWebClient webClient = this.webClientFactory.Create();
                    // copy headers to web client
                    foreach (string header in requestHeaders)
                    {
                        // The headers must be copied before the content type is read below,
                        // because the request Content-Type comes only from these configured
                        // headers.
                        webClient.Headers.Add(header);
                    }

                    // act depending of HTTP method
                    if (gatewaySettings.Method == ADM_HTTP2SMSGATEWAYMETHOD_ENUM.ADM_SMS2HTTPGATEWAYMETHOD_GET)
                    {
                        // GET sends no body, so the trace records a null body.
                        context.TraceRecord.SetHttpRequest("GET", url, requestHeaders, null);
                        byte[] responseBinary = webClient.DownloadData(url);
                        ParseResult(responseBinary, webClient.ResponseHeaders[HttpResponseHeader.ContentType], context);
                    }
                    else
                    {
                        // Throws NotSupportedException for any method other than POST, PUT or
                        // PATCH, before the body is built.
                        string method = BuildHttpMethod();

                        string contentType = webClient.Headers[HttpRequestHeader.ContentType];
                        Encoding encoding;
                        ADM_HTTP2SMSGATEWAYESCAPING_ENUM escaping;
                        // With no Content-Type header, the configured body escaping is used. The
                        // encoding is then ISO-8859-1 when no escaping is applied and UTF-8
                        // otherwise.
                        if (string.IsNullOrEmpty(contentType))
                        {
                            escaping = gatewaySettings.BodyEscaping;
                            encoding = escaping == ADM_HTTP2SMSGATEWAYESCAPING_ENUM.ADM_HTTP2SMSGATEWAYESCAPING_NOTHING
                                ? Encoding.GetEncoding(defaultEncodingName)
                                : Encoding.UTF8;
                        }
                        else
                        {
                            // A configured Content-Type overrides the escaping setting for XML,
                            // JSON and form-urlencoded media types, compared case-insensitively.
                            // Any other media type falls back to the configured escaping.
                            ContentType contentTypeObj = new ContentType(contentType);
                            if (StringComparer.OrdinalIgnoreCase.Equals(contentTypeObj.MediaType, applicationXmlMimeType)
                                || StringComparer.OrdinalIgnoreCase.Equals(contentTypeObj.MediaType, textXmlMimeType))
                            {
                                escaping = ADM_HTTP2SMSGATEWAYESCAPING_ENUM.ADM_HTTP2SMSGATEWAYESCAPING_XML;
                            }
                            else if (StringComparer.OrdinalIgnoreCase.Equals(contentTypeObj.MediaType, applicationJsonMimeType))
                            {
                                escaping = ADM_HTTP2SMSGATEWAYESCAPING_ENUM.ADM_HTTP2SMSGATEWAYESCAPING_JSON;
                            }
                            else if (StringComparer.OrdinalIgnoreCase.Equals(contentTypeObj.MediaType, applicationUrlencoded))
                            {
                                escaping = ADM_HTTP2SMSGATEWAYESCAPING_ENUM.ADM_HTTP2SMSGATEWAYESCAPING_NOTHING;
                            }
                            else
                            {
                                escaping = gatewaySettings.BodyEscaping;
                            }

                            // Example: "application/json" has no charset and gives JSON escaping,
                            // so the charset becomes utf-8, the header is rewritten as
                            // "application/json; charset=utf-8" and the body is UTF-8. For
                            // "application/x-www-form-urlencoded" without a charset, ISO-8859-1 is
                            // used and the header is left unchanged.
                            if (string.IsNullOrEmpty(contentTypeObj.CharSet))
                            {
                                if (escaping == ADM_HTTP2SMSGATEWAYESCAPING_ENUM.ADM_HTTP2SMSGATEWAYESCAPING_NOTHING)
                                {
                                    encoding = Encoding.GetEncoding(defaultEncodingName);
                                }
                                else
                                {
                                    // Rewriting the header keeps the declared charset in step with
                                    // the bytes BuildBody produces. The requestHeaders array used
                                    // for the trace is not updated and still shows the configured
                                    // header.
                                    contentTypeObj.CharSet = "utf-8";
                                    webClient.Headers[HttpRequestHeader.ContentType] = contentTypeObj.ToString();
                                    encoding = Encoding.UTF8;
                                }
                            }
                            else
                            {
                                // An explicit charset is used as given; Encoding.GetEncoding
                                // throws for a name it does not recognize.
                                encoding = Encoding.GetEncoding(contentTypeObj.CharSet);
                            }
                        }

                        byte[] body = BuildBody(context.MobileNumber, context.SmsText, context.AdmObject, context.ValueRefHelper, context.AllWarnings, escaping, encoding);
                        // The body is traced as text, decoded back with the same encoding that
                        // produced the bytes.
                        context.TraceRecord.SetHttpRequest(method, url, requestHeaders, encoding.GetString(body));
                        byte[] responseBinary = webClient.UploadData(url, method, body);
                        ParseResult(responseBinary, webClient.ResponseHeaders[HttpResponseHeader.ContentType], context);
                    }
                }
                catch (WebException exc)
                {
                    // Only WebException is handled here; other exceptions reach the handler in
                    // Send.
                    string errMsg = string.Format(CultureInfo.CurrentCulture, ManagementStrings.ErrorSendSmsTemplate, context.MobileNumber);
                    errMsg += " " + exc.Message;
                    string responseDetails = null;
                    // A server error response has a body, which is read to the end and formatted
                    // into responseDetails. When the exception carries no response, as after a
                    // connection failure, responseDetails stays null.
                    if (exc.Response != null)
                    {
                        using (Stream responseStream = exc.Response.GetResponseStream())
                        {
                            if (responseStream != null)
                            {
                                using (StreamReader streamReader = new StreamReader(responseStream))
                                {
                                    responseDetails = string.Format(CultureInfo.CurrentCulture, ManagementStrings.HttpResponseTemplate, streamReader.ReadToEnd());
                                }
                            }
                        }
                    }
                    // Setting the result here marks the trace as handled; the outer handler in
                    // Send checks OperationResult before it records its own result.
                    context.TraceRecord.SetResponse(responseDetails);
                    context.TraceRecord.SetResult(exc, false);
                    // When there is response text, a new HttpSmsSenderException carries both the
                    // message and the details. Otherwise the original WebException is rethrown
                    // unchanged.
                    if (!string.IsNullOrEmpty(responseDetails))
                    {
                        throw new HttpSmsSenderException(errMsg, responseDetails);
                    }
                    throw;
                }
            }

            /// <summary>
            /// Resolves the URL template with the number and text escaped by Uri.EscapeDataString.
            /// Values taken from the directory object reach the URL in the form the resolver
            /// returns them.
            /// </summary>
            private string BuildUrl(string mobileNumber, string smsText, IAdmObject admObject, ValueReferencesHelper valueRefHelper, List<string> allWarnings)
            {
                ResolveValueReferenceContext resultCtx = CreateResolveValueReferenceContext(CreateRetrieverForUrl(mobileNumber, smsText), admObject);
                string url = valueRefHelper.ResolveValueReference(this.gatewaySettings.Url, resultCtx);

                if (valueRefHelper.Warnings.Length > 0)
                {
                    allWarnings.AddRange(valueRefHelper.Warnings);
                }
                return url;
            }

            /// <summary>
            /// An empty Headers setting yields no headers. Otherwise each split header line is
            /// resolved separately with unescaped custom values, and lines that resolve to an empty
            /// string are dropped.
            /// </summary>
            private string[] BuildHeaders(string mobileNumber, string smsText, IAdmObject admObject, ValueReferencesHelper valueRefHelper, List<string> allWarnings)
            {
                if (string.IsNullOrEmpty(this.gatewaySettings.Headers))
                {
                    return Array.Empty<string>();
                }

                string[] rawHeaders = AdmSendSmsSettings.SplitHttpHeaders(this.gatewaySettings.Headers);
                var resultCtx = CreateResolveValueReferenceContext(CreateRetrieverForHeader(mobileNumber, smsText), admObject);
                List<string> headers = new List<string>(rawHeaders.Length);
                foreach (string rawHeader in rawHeaders)
                {
                    string header = valueRefHelper.ResolveValueReference(rawHeader, resultCtx);
                    if (valueRefHelper.Warnings.Length > 0)
                    {
                        allWarnings.AddRange(valueRefHelper.Warnings);
                    }
                    if (!string.IsNullOrEmpty(header))
                    {
                        headers.Add(header);
                    }
                }
                return headers.ToArray();
            }

            /// <summary>
            /// Header values get the raw number and text, unlike the URL and the body.
            /// </summary>
            private static CustomPropertyValueRetriever CreateRetrieverForHeader(string mobileNumber, string smsText)
            {
                return CreateCustomDataRetriever(mobileNumber, smsText);
            }

            /// <summary>
            /// Maps the configured method for requests that carry a body; GET is handled before
            /// this is reached.
            /// </summary>
            private string BuildHttpMethod()
            {
                switch (gatewaySettings.Method)
                {
                    case ADM_HTTP2SMSGATEWAYMETHOD_ENUM.ADM_SMS2HTTPGATEWAYMETHOD_POST:
                        return "POST";
                    case ADM_HTTP2SMSGATEWAYMETHOD_ENUM.ADM_SMS2HTTPGATEWAYMETHOD_PUT:
                        return "PUT";
                    case ADM_HTTP2SMSGATEWAYMETHOD_ENUM.ADM_SMS2HTTPGATEWAYMETHOD_PATCH:
                        return "PATCH";
                    default:
                        throw new NotSupportedException(ManagementStrings.ErrorHttpMethodNotSupported);
                }
            }

            /// <summary>
            /// The escaping mode chosen in SendCore selects how the number and text are escaped.
            /// The Body template is then resolved and encoded with the chosen encoding.
            /// </summary>
            private byte[] BuildBody(string mobileNumber, string smsText, IAdmObject admObject, ValueReferencesHelper valueRefHelper, List<string> allWarnings,
                ADM_HTTP2SMSGATEWAYESCAPING_ENUM escaping, Encoding encoding)
            {
                CustomPropertyValueRetriever customPropertyRetriever;
                switch (escaping)
                {
                    // When no body escaping is set, the custom values are still URL-escaped, the
                    // form a urlencoded body expects.
                    case ADM_HTTP2SMSGATEWAYESCAPING_ENUM.ADM_HTTP2SMSGATEWAYESCAPING_NOTHING:
                        customPropertyRetriever = CreateRetrieverForUrl(mobileNumber, smsText);
                        break;
                    case ADM_HTTP2SMSGATEWAYESCAPING_ENUM.ADM_HTTP2SMSGATEWAYESCAPING_JSON:
                        customPropertyRetriever = CreateRetrieverForJson(mobileNumber, smsText);
                        break;
                    case ADM_HTTP2SMSGATEWAYESCAPING_ENUM.ADM_HTTP2SMSGATEWAYESCAPING_XML:
                        customPropertyRetriever = CreateRetrieverForXml(mobileNumber, smsText);
                        break;
                    default:
                        throw new NotSupportedException(ManagementStrings.ErrorEscapingNotSupported);
                }
                var resultCtx = CreateResolveValueReferenceContext(customPropertyRetriever, admObject);
                string body = valueRefHelper.ResolveValueReference(gatewaySettings.Body, resultCtx);

                if (valueRefHelper.Warnings.Length > 0)
                {
                    allWarnings.AddRange(valueRefHelper.Warnings);
                }

                // Characters the chosen encoding cannot represent are handled by that encoding's
                // default fallback.
                return encoding.GetBytes(body);
            }

            private static CustomPropertyValueRetriever CreateRetrieverForUrl(string mobileNumber, string smsText)
            {
                return CreateCustomDataRetriever(
                    Uri.EscapeDataString(mobileNumber), Uri.EscapeDataString(smsText));
            }

            private static CustomPropertyValueRetriever CreateRetrieverForXml(string mobileNumber, string smsText)
            {
                return CreateCustomDataRetriever(
                    EscapeForXml(mobileNumber), EscapeForXml(smsText));
            }

            /// <summary>
            /// Replaces the five XML special characters with entities, so a&lt;b&amp;c becomes
            /// a&amp;lt;b&amp;amp;c. Null and empty input are returned as they are.
            /// </summary>
            private static string EscapeForXml(string str)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return str;
                }

                StringBuilder result = new StringBuilder(str.Length);
                foreach (char ch in str)
                {
                    switch (ch)
                    {
                        case '<':
                            result.Append("&lt;");
                            break;
                        case '>':
                            result.Append("&gt;");
                            break;
                        case '"':
                            result.Append("&quot;");
                            break;
                        case '\'':
                            result.Append("&apos;");
                            break;
                        case '&':
                            result.Append("&amp;");
                            break;
                        default:
                            result.Append(ch);
                            break;
                    }
                }
                return result.ToString();
            }

            private static CustomPropertyValueRetriever CreateRetrieverForJson(string mobileNumber, string smsText)
            {
                return CreateCustomDataRetriever(EscapeForJson(mobileNumber), EscapeForJson(smsText));
            }

            /// <summary>
            /// Escapes text for use inside a JSON string literal. Quote, backslash and slash get a
            /// backslash, and the common control characters use their short forms. Other
            /// characters, including non-ASCII ones, are copied unchanged. Null and empty input are
            /// returned as they are.
            /// </summary>
            private static string EscapeForJson(string str)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return str;
                }

                StringBuilder result = new StringBuilder(str.Length);
                foreach (char ch in str)
                {
                    if (ch == '"')
                    {
                        result.Append('\\');
                        result.Append('"');
                    }
                    else if (ch == '\\')
                    {
                        result.Append('\\');
                        result.Append('\\');
                    }
                    else if (ch == '/')
                    {
                        result.Append('\\');
                        result.Append('/');
                    }
                    else if (ch == '\b')
                    {
                        result.Append('\\');
                        result.Append('b');
                    }
                    else if (ch == '\f')
                    {
                        result.Append('\\');
                        result.Append('f');
                    }
                    else if (ch == '\n')
                    {
                        result.Append('\\');
                        result.Append('n');
                    }
                    else if (ch == '\r')
                    {
                        result.Append('\\');
                        result.Append('r');
                    }
                    else if (ch == '\t')
                    {
                        result.Append('\\');
                        result.Append('t');
                    }
                    else if (ch >= 0 && ch <= 0x1F)
                    {
                        result.Append(@"\u");
                        result.Append((Convert.ToUInt16(ch)).ToString("X4", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        result.Append(ch);
                    }
                }
                return result.ToString();
            }

            /// <summary>
            /// Decodes and logs the response. Unless SkipResponseParsing is set, it then looks for
            /// an error message in JSON or XML responses and throws UnwillingToPerformException
            /// with it. Decoding errors are logged and swallowed, which leaves Response null, so
            /// the later parsing finds nothing.
            /// </summary>
            private void ParseResult(byte[] responseBinary, string responseContentType, SendSmsContext sendSmsContext)
            {
                // Stays null when the Content-Type is missing or fails to parse, and then no error
                // parsing is attempted.
                string mediaType = null;
                try
                {
                    // Example: "application/json; charset=utf-8" gives media type application/json
                    // and UTF-8, while "text/plain" keeps ISO-8859-1.
                    string responseEncoding = defaultEncodingName;
                    if (!string.IsNullOrEmpty(responseContentType))
                    {
                        var contentType = new ContentType(responseContentType);
                        mediaType = contentType.MediaType;
                        if (!string.IsNullOrEmpty(contentType.CharSet))
                        {
                            responseEncoding = contentType.CharSet;
                        }
                    }
                    var encoding = Encoding.GetEncoding(responseEncoding);
                    sendSmsContext.Response = encoding.GetString(responseBinary);

                    // Logs the number together with the full decoded response.
                    Logger.Log(smsSentLogMessageId, new object[] { sendSmsContext.MobileNumber, sendSmsContext.Response }, null, (object)null);
                }
                catch (Exception e)
                {
                    Logger.Log(smsResponseParseErrorLogMessageId, sendSmsContext.MobileNumber,
                        new SystemLog.LogMessageOptions { Exception = e });
                }

                // Other media types, such as text/plain or HTML, are never inspected, so any reply
                // to a successful HTTP exchange is accepted.
                if (!this.gatewaySettings.SkipResponseParsing)
                {
                    string errorMessage = null;
                    if (StringComparer.OrdinalIgnoreCase.Equals(mediaType, applicationJsonMimeType))
                    {
                        errorMessage = TryGetExceptionFromJsonResponse(sendSmsContext.Response);
                    }
                    else if (StringComparer.OrdinalIgnoreCase.Equals(mediaType, textXmlMimeType)
                        || StringComparer.OrdinalIgnoreCase.Equals(mediaType, applicationXmlMimeType))
                    {
                        errorMessage = TryGetErrorMessageFromXmlResponse(sendSmsContext.Response);
                    }

                    // An error message found in the body makes the send fail even though the HTTP
                    // exchange itself succeeded.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        throw new UnwillingToPerformException(errorMessage);
                    }
                }
            }

            /// <summary>
            /// Scans the raw text with a regular expression instead of a JSON parser, then decodes
            /// the string value by hand. Example: in {"status":1,"err":"bad\nnumber"} the longer
            /// names do not match, "err" does, and the result is bad, a newline, then number.
            /// </summary>
            private static string TryGetExceptionFromJsonResponse(string response)
            {
                // seek for error, errMsg, errorMessage
                if (string.IsNullOrEmpty(response))
                {
                    return null;
                }
                foreach (string errorName in errorMessageNames)
                {
                    // Each pattern needs the quoted name, a colon and an opening quote followed by
                    // at least one non-quote character. An empty string value or a non-string
                    // value therefore does not match, and the next name is tried.
                    Regex regex = new Regex("\"" + errorName + "\"" + @"\s*:\s*" + "\"" + @"[^""]",
                        RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
                    var match = regex.Match(response);
                    if (match.Success)
                    {
                        StringBuilder value = new StringBuilder();
                        // Starts at the last matched character, which is the first character of
                        // the value, and reads up to the next unescaped quote. If the text ends
                        // before a closing quote, the characters read so far are returned.
                        for (int i = match.Index + match.Length - 1; i < response.Length; i++)
                        {
                            char ch = response[i];
                            if (ch == '"')
                            {
                                break;
                            }
                            if (ch == '\\')
                            {
                                if (i == response.Length - 1)
                                {
                                    return null;
                                }
                                char nextChar = response[i + 1];
                                switch (nextChar)
                                {
                                    case '"':
                                    case '\\':
                                    case '/':
                                        value.Append(nextChar);
                                        i++;
                                        break;
                                    case 'b':
                                        value.Append('\b');
                                        i++;
                                        break;
                                    case 'f':
                                        value.Append('\f');
                                        i++;
                                        break;
                                    case 'n':
                                        value.Append('\n');
                                        i++;
                                        break;
                                    case 'r':
                                        value.Append('\r');
                                        i++;
                                        break;
                                    case 't':
                                        value.Append('\t');
                                        i++;
                                        break;
                                    case 'u':
                                        // i now points at 'u'. The four hex digits must exist
                                        // after it, and afterwards i rests on the last digit, so
                                        // the loop increment moves past the sequence.
                                        i++;
                                        if (response.Length > i + 4)
                                        {
                                            string sequence = response.Substring(i + 1, 4);
                                            i += 4;
                                            ushort charCode;
                                            if (!ushort.TryParse(sequence, NumberStyles.HexNumber, CultureInfo.InvariantCulture,
                                                out charCode))
                                            {
                                                return null;
                                            }
                                            value.Append(Convert.ToChar(charCode));
                                        }
                                        else
                                        {
                                            return null;
                                        }
                                        break;
                                    default:
                                        return null;
                                }
                            }
                            else
                            {
                                value.Append(ch);
                            }
                        }
                        return value.ToString();
                    }
                }
                return null;
            }

            /// <summary>
            /// Reads the whole response again for each candidate name. For each element it first
            /// checks the attributes and returns a non-empty value whose local name matches.
            /// Otherwise, an element with a matching local name sets inside, and a text node that
            /// comes right after it returns its value. Parse errors are swallowed and give null,
            /// but a match found before an error has already been returned.
            /// </summary>
            private static string TryGetErrorMessageFromXmlResponse(string response)
            {
                if (string.IsNullOrEmpty(response))
                {
                    return null;
                }

                try
                {
                    // try several names
                    foreach (string elementName in errorMessageNames)
                    {
                        StringReader responseStringStream = new StringReader(response);
                        var settings = new XmlReaderSettings
                        {
                            CheckCharacters = false,
                            CloseInput = true,
                            IgnoreComments = true,
                            IgnoreProcessingInstructions = true,
                            IgnoreWhitespace = true
                        };
                        using (XmlReader xmlReader = XmlReader.Create(responseStringStream, settings))
                        {
                            // Example: <r><errMsg>bad</errMsg></r> yields bad, as does <r
                            // err="bad"/>; IgnoreWhitespace lets whitespace sit between the start
                            // tag and the text.
                            bool inside = false;
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Element)
                                {
                                    if (xmlReader.HasAttributes)
                                    {
                                        while (xmlReader.MoveToNextAttribute())
                                        {
                                            if (StringComparer.OrdinalIgnoreCase.Equals(elementName, xmlReader.LocalName) && !string.IsNullOrEmpty(xmlReader.Value))
                                            {
                                                return xmlReader.Value;
                                            }
                                        }
                                        // Returns the reader to the element, so LocalName below is
                                        // the element's name and not the last attribute's.
                                        xmlReader.MoveToElement();
                                    }
                                    inside = StringComparer.OrdinalIgnoreCase.Equals(elementName, xmlReader.LocalName);
                                }
                                else if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    if (inside && !string.IsNullOrEmpty(xmlReader.Value))
                                    {
                                        return xmlReader.Value;
                                    }
                                    inside = false;
                                }
                                else
                                {
                                    // End tags, CDATA sections and any other nodes clear the flag,
                                    // so the text must directly follow the matching element's
                                    // start tag.
                                    inside = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                { }
                return null;
            }
        }

        #endregion

        #region NotSupportedSendSmsStrategy

        /// <summary>
        /// Used for gateway types the constructor does not recognize. Sending is refused only after
        /// Send's validation, and the refusal is traced like any other failure.
        /// </summary>
        private class NotSupportedSendSmsStrategy : SendSmsStrategy
        {
            public NotSupportedSendSmsStrategy(bool enabled, int messageMaxLength, ITracer tracer)
                : base(enabled, messageMaxLength, tracer, "unsupported gateway")
            { }

            public override bool SmtpRequired => false;

            protected override void SendCore(SendSmsContext context)
            {
                throw new UnwillingToPerformException(ManagementStrings.ErrorGatewayNotSupported);
            }
        }

        #endregion

        /// <summary>
        /// Per-call state that Send passes to SendCore. AllWarnings is the list Send turns into the
        /// out parameter. Response is written by the HTTP strategy's ParseResult and read back by
        /// Send for the trace and the return value.
        /// </summary>
        public class SendSmsContext
        {
            private readonly string mobileNumber;
            private readonly string smsText;
            private readonly IAdmObject admObject;
            private readonly ValueReferencesHelper valueRefHelper;
            private readonly List<string> allWarnings;
            private readonly SmsTraceRecord traceRecord;
            /// <summary>
            /// The only mutable member; it stays null until a response is decoded.
            /// </summary>
            private string response;

            internal SendSmsContext(string mobileNumber, string smsText, IAdmObject admObject, ValueReferencesHelper valueRefHelper,
                List<string> allWarnings, SmsTraceRecord traceRecord)
            {
                this.mobileNumber = mobileNumber;
                this.smsText = smsText;
                this.admObject = admObject;
                this.valueRefHelper = valueRefHelper;
                this.allWarnings = allWarnings;
                this.traceRecord = traceRecord;
            }

            public string MobileNumber => this.mobileNumber;

            public string SmsText => this.smsText;

            public IAdmObject AdmObject => this.admObject;

            public ValueReferencesHelper ValueRefHelper => this.valueRefHelper;

            public List<string> AllWarnings => this.allWarnings;

            internal SmsTraceRecord TraceRecord => this.traceRecord;

            public string Response
            {
                get { return response; }
                set { response = value; }
            }
        }
    }
}
