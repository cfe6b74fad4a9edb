/*
 * Splits IIS binding strings of the form address:port:host header into their three parts and turns
 * the address and port into an IPEndPoint. The endpoint overloads and the protocol-checked
 * overload all funnel into the two-argument parser, which reparses the whole string once for each
 * part requested.
 */
using System;
using System.Net;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// Provides API for IIS binding management.
    /// </summary>
    static class BindingUtility
    {
        internal static IPEndPoint EndPointFromBindingInformation(string bindingInformation)
        {
            string unused;
            // Discards the host header, which the fuller overload parses anyway.
            return EndPointFromBindingInformation(bindingInformation, out unused);
        }

        internal static IPEndPoint EndPointFromBindingInformation(string bindingInformation,
            out string hostHeader)
        {
            IPEndPoint result = null;

            string ipPart = ParseIPInfoFromBindingInformation(bindingInformation,
                (int)BindingContents.IPAddress);

            string portPart = ParseIPInfoFromBindingInformation(bindingInformation, (int)BindingContents.Port);

            hostHeader = ParseIPInfoFromBindingInformation(bindingInformation,
                (int)BindingContents.HostHeader);

            int port;

            // A missing or non-numeric port yields null. An address that IPAddress.Parse rejects,
            // or a numeric port outside 0 to 65535 such as "*:70000:", makes the parse or the
            // IPEndPoint constructor throw, and the empty catch turns that into null too.
            if (Int32.TryParse(portPart, out port))
            {
                try
                {
                    // "*" or an empty address means every address, so "*:80:" gives IPAddress.Any
                    // on port 80.
                    if (ipPart == "*" || string.IsNullOrEmpty(ipPart))
                    {
                        // all IP addresses
                        return new IPEndPoint(IPAddress.Any, port);
                    }
                    else
                    {
                        // specified
                        result = new IPEndPoint(IPAddress.Parse(ipPart), port);
                    }
                }
                catch
                { }
            }

            return result;
        }

        internal static string ParseIPInfoFromBindingInformation(string bindingInformation, int returnItem)
        {
            string ipString = String.Empty;
            string portString = String.Empty;
            string hostHeader = String.Empty;

            string[] parts = bindingInformation.Split(new char[] { ':' });
            if (parts.Length == 3)
            {
                ipString = parts[0];
                portString = parts[1];
                hostHeader = parts[2];
            }
            else if (parts.Length > 2)
            {
                // Four or more parts mean the address itself holds colons, as IPv6 does, so the
                // address is everything before the second-to-last colon. For "[::1]:443:host" this
                // gives "[::1]", port "443" and host "host".
                int lastColon = bindingInformation.LastIndexOf(':');
                int nextColon = (bindingInformation.Substring(0, lastColon)).LastIndexOf(':');

                ipString = bindingInformation.Substring(0, nextColon);
                portString = parts[parts.Length - 2];
                hostHeader = parts[parts.Length - 1];
            }

            if (returnItem == (int)BindingContents.IPAddress)
            {
                return ipString;
            }
            else if (returnItem == (int)BindingContents.Port)
            {
                return portString;
            }
            else if (returnItem == (int)BindingContents.HostHeader)
            {
                return hostHeader;
            }
            else
            {
                return string.Empty;
            }
        }

        internal static string ParseIPInfoFromBindingInformation(string bindingProtocol, string bindingInformation, int returnItem)
        {
            // The protocol is upper-cased, so "http", "Https" and "HTTPS" all pass. Any other
            // protocol returns an empty string without parsing.
            string bindingProtocolLower = bindingProtocol.ToUpperInvariant();
            if (!bindingProtocolLower.Equals("HTTP") &&
                !bindingProtocolLower.Equals("HTTPS"))
            {
                return string.Empty;
            }

            return ParseIPInfoFromBindingInformation(bindingInformation, returnItem);
        }
    }
}
