/*
 * Builds a description of the client behind an HTTP request from the request's reported address
 * and host name. The host is kept as a real name, set to "localhost" for the IPv6 loopback, or set
 * to null when no name is known. ToString prints "host (address)", or just the address when there
 * is no host.
 */
using System;
using System.Globalization;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Core
{
    public class ClientUserHostInfo
    {
        /// <summary>
        /// <a href="http://www.iana.org/go/rfc4291">IPv6 address</a> of a local host.
        /// </summary>
        private const string localhostIpV6Address = "::1";

        private string address;
        private string host;

        public ClientUserHostInfo(string address, string host)
        {
            this.address = address;
            this.host = host;
        }

        public string Address
        {
            get { return this.address; }
        }

        public string Host
        {
            get { return this.host; }
        }

        public static ClientUserHostInfo Create(HttpRequestBase request)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            var address = request.UserHostAddress;
            var host = request.UserHostName;

            if (string.IsNullOrEmpty(host) || StringComparer.Ordinal.Equals(address, host))
            {
                // accessing via https://[::1] or https://localhost
                if (StringComparer.Ordinal.Equals(address, localhostIpV6Address))
                    return new ClientUserHostInfo(address, "localhost");

                return new ClientUserHostInfo(address, null);
            }

            return new ClientUserHostInfo(address, host);
        }

        public override string ToString()
        {
            // A null or empty host falls back to the bare address.
            if (String.IsNullOrEmpty(this.host))
                return this.address;

            return String.Format(CultureInfo.CurrentCulture, "{0} ({1})", this.host, this.address);
        }
    }
}
