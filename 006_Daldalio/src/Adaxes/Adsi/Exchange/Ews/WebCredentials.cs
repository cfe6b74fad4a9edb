using System;
using System.Net;

namespace Daldalio.Adaxes.Adsi.Exchange.Ews
{
    /// <summary>
    /// Wraps up System.Net.ICredential.
    /// </summary>
    internal sealed class WebCredentials : ExchangeCredentials
    {
        /// <summary>
        /// The credentials.
        /// </summary>
        private readonly ICredentials credentials;

        /// <summary>
        /// Initializes a new instance of the WebCredentials class.
        /// </summary>
        /// <param name="credentials">The underlying credentials.</param>
        public WebCredentials(ICredentials credentials)
        {
            // The reference is kept as given. The same ICredentials goes to every request this
            // instance prepares and is returned by Credentials.
            this.credentials = credentials;
        }

        /// <summary>
        /// Initializes a new instance of the WebCredentials class.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        public WebCredentials(string username, string password)
            : this(new NetworkCredential(username, password))
        {
        }

        /// <summary>
        /// Prepares an HTTP request.
        /// </summary>
        internal override void PrepareWebRequest(HttpWebRequest request)
        {
            // Credentials are attached unchanged, and the request's own authentication handling
            // uses them when the server asks for them.
            request.Credentials = this.credentials;
        }

        /// <summary>
        /// Adjust Url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        internal override Uri AdjustUrl(Uri url)
        {
            // These credentials need no change to the address, so the URL is returned unchanged.
            return url;
        }

        /// <summary>
        /// Gets the credentials.
        /// </summary>
        public ICredentials Credentials => this.credentials;
    }
}
