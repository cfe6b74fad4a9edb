using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Daldalio.Adaxes.Adsi.Exchange.Ews;

/// <summary>
/// Client of the Exchange Autodiscover SOAP service: sends a GetUserSettings request for a batch
/// of users to the service address it was created with and reads the settings from the reply.
/// </summary>
internal sealed class AutodiscoverService
{
    private const string AutodiscoverNamespaceUri = "http://schemas.microsoft.com/exchange/2010/Autodiscover";
    private const string SoapNamespaceUri = "http://schemas.xmlsoap.org/soap/envelope/";
    private const string AddressingNamespaceUri = "http://www.w3.org/2005/08/addressing";
    private const string GetUserSettingsAction = "http://schemas.microsoft.com/exchange/2010/Autodiscover/Autodiscover/GetUserSettings";

    /// <summary>
    /// The lowest server version that returns the AlternateMailboxes setting is Exchange 2010 SP1;
    /// the request asks for the 2013 schema.
    /// </summary>
    private const string RequestedServerVersion = "Exchange2013";

    private static readonly XNamespace Autodiscover = AutodiscoverNamespaceUri;
    private static readonly XNamespace Soap = SoapNamespaceUri;
    private static readonly XNamespace Addressing = AddressingNamespaceUri;

    private readonly Uri url;

    /// <summary>
    /// Initializes a new instance of the AutodiscoverService class that sends its requests to the
    /// given Autodiscover service address (.../autodiscover/autodiscover.svc).
    /// </summary>
    public AutodiscoverService(Uri url)
    {
        this.url = url ?? throw new ArgumentNullException(nameof(url));
    }

    /// <summary>
    /// Gets or sets the credentials the requests are sent with.
    /// </summary>
    public ExchangeCredentials Credentials { get; set; }

    /// <summary>
    /// Requests the given settings for every user in one call. The replies come in the order of
    /// the addresses; when the service fails the whole request, each user's reply carries that
    /// error.
    /// </summary>
    public IEnumerable<GetUserSettingsResponse> GetUserSettings(
        List<string> smtpAddresses, List<UserSettingName> settings)
    {
        if (smtpAddresses == null)
        {
            throw new ArgumentNullException(nameof(smtpAddresses));
        }
        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        Uri requestUrl = this.Credentials != null ? this.Credentials.AdjustUrl(this.url) : this.url;
        XDocument request = BuildGetUserSettingsRequest(requestUrl, smtpAddresses, settings);
        XDocument reply = this.Send(requestUrl, request);
        return ParseGetUserSettingsReply(reply, smtpAddresses);
    }

    private static XDocument BuildGetUserSettingsRequest(
        Uri requestUrl, List<string> smtpAddresses, List<UserSettingName> settings)
    {
        return new XDocument(
            new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", SoapNamespaceUri),
                new XAttribute(XNamespace.Xmlns + "a", AutodiscoverNamespaceUri),
                new XAttribute(XNamespace.Xmlns + "wsa", AddressingNamespaceUri),
                new XElement(Soap + "Header",
                    new XElement(Autodiscover + "RequestedServerVersion", RequestedServerVersion),
                    new XElement(Addressing + "Action", GetUserSettingsAction),
                    new XElement(Addressing + "To", requestUrl.AbsoluteUri)),
                new XElement(Soap + "Body",
                    new XElement(Autodiscover + "GetUserSettingsRequestMessage",
                        new XElement(Autodiscover + "Request",
                            new XElement(Autodiscover + "Users",
                                smtpAddresses.Select(address =>
                                    new XElement(Autodiscover + "User",
                                        new XElement(Autodiscover + "Mailbox", address)))),
                            new XElement(Autodiscover + "RequestedSettings",
                                settings.Select(setting =>
                                    new XElement(Autodiscover + "Setting", setting.ToString()))))))));
    }

    private XDocument Send(Uri requestUrl, XDocument request)
    {
#pragma warning disable SYSLIB0014 // The credentials prepare an HttpWebRequest (ExchangeCredentials.PrepareWebRequest).
        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestUrl);
#pragma warning restore SYSLIB0014
        webRequest.Method = "POST";
        webRequest.ContentType = "text/xml; charset=utf-8";
        webRequest.Accept = "text/xml";
        webRequest.Headers.Add("SOAPAction", GetUserSettingsAction);
        if (this.Credentials != null)
        {
            this.Credentials.PrepareWebRequest(webRequest);
        }

        byte[] body = new UTF8Encoding(false).GetBytes(request.ToString(SaveOptions.DisableFormatting));
        webRequest.ContentLength = body.Length;
        using (Stream requestStream = webRequest.GetRequestStream())
        {
            requestStream.Write(body, 0, body.Length);
        }

        using (WebResponse webResponse = webRequest.GetResponse())
        using (Stream responseStream = webResponse.GetResponseStream())
        {
            return XDocument.Load(responseStream);
        }
    }

    private static List<GetUserSettingsResponse> ParseGetUserSettingsReply(XDocument reply, List<string> smtpAddresses)
    {
        XElement response = reply.Root
            .Element(Soap + "Body")
            ?.Element(Autodiscover + "GetUserSettingsResponseMessage")
            ?.Element(Autodiscover + "Response");
        if (response == null)
        {
            throw new InvalidOperationException("The Autodiscover reply holds no GetUserSettings response.");
        }

        List<GetUserSettingsResponse> result = new List<GetUserSettingsResponse>(smtpAddresses.Count);

        AutodiscoverErrorCode errorCode = ParseErrorCode(response);
        if (errorCode != AutodiscoverErrorCode.NoError)
        {
            // The request failed as a whole: no user replies follow.
            string errorMessage = (string)response.Element(Autodiscover + "ErrorMessage");
            foreach (string smtpAddress in smtpAddresses)
            {
                result.Add(new GetUserSettingsResponse(smtpAddress) { ErrorCode = errorCode, ErrorMessage = errorMessage });
            }
            return result;
        }

        // The user replies come in the order of the users in the request.
        List<XElement> userResponses = response
            .Element(Autodiscover + "UserResponses")
            ?.Elements(Autodiscover + "UserResponse")
            .ToList() ?? new List<XElement>();
        for (int i = 0; i < userResponses.Count && i < smtpAddresses.Count; i++)
        {
            result.Add(ParseUserResponse(userResponses[i], smtpAddresses[i]));
        }
        return result;
    }

    private static GetUserSettingsResponse ParseUserResponse(XElement userResponse, string smtpAddress)
    {
        GetUserSettingsResponse result = new GetUserSettingsResponse(smtpAddress)
        {
            ErrorCode = ParseErrorCode(userResponse),
            ErrorMessage = (string)userResponse.Element(Autodiscover + "ErrorMessage")
        };

        XElement userSettings = userResponse.Element(Autodiscover + "UserSettings");
        if (userSettings == null)
        {
            return result;
        }

        foreach (XElement userSetting in userSettings.Elements(Autodiscover + "UserSetting"))
        {
            // Settings this client has no name for are passed over.
            if (!Enum.TryParse((string)userSetting.Element(Autodiscover + "Name"), false, out UserSettingName name))
            {
                continue;
            }

            XElement alternateMailboxes = userSetting.Element(Autodiscover + "AlternateMailboxes");
            if (alternateMailboxes != null)
            {
                AlternateMailboxCollection collection = new AlternateMailboxCollection();
                foreach (XElement alternateMailbox in alternateMailboxes.Elements(Autodiscover + "AlternateMailbox"))
                {
                    collection.Entries.Add(
                        new AlternateMailbox((string)alternateMailbox.Element(Autodiscover + "SmtpAddress")));
                }
                result.SetSettingValue(name, collection);
            }
            else
            {
                result.SetSettingValue(name, (string)userSetting.Element(Autodiscover + "Value"));
            }
        }

        return result;
    }

    /// <summary>
    /// A missing error code means no error; any other is one of the service's error code names.
    /// </summary>
    private static AutodiscoverErrorCode ParseErrorCode(XElement element)
    {
        string errorCode = (string)element.Element(Autodiscover + "ErrorCode");
        return string.IsNullOrEmpty(errorCode)
            ? AutodiscoverErrorCode.NoError
            : (AutodiscoverErrorCode)Enum.Parse(typeof(AutodiscoverErrorCode), errorCode, false);
    }
}
