using System;
using System.Net;

namespace Daldalio.Adaxes.Adsi.Exchange.Ews;

/// <summary>
/// Base of the credentials an Exchange Web Services request is sent with: each kind attaches
/// itself to the HTTP request and may adjust the address the request goes to.
/// </summary>
internal abstract class ExchangeCredentials
{
    /// <summary>
    /// Attaches these credentials to an HTTP request before it is sent.
    /// </summary>
    internal abstract void PrepareWebRequest(HttpWebRequest request);

    /// <summary>
    /// Returns the address the request is sent to with these credentials.
    /// </summary>
    internal abstract Uri AdjustUrl(Uri url);
}
