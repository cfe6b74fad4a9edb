/*
 * Exposes an address property backed by a directory attribute that stores a host name. Reading
 * resolves that name through DNS and returns the first address of the configured family, skipping
 * IPv6 link-local and site-local addresses. Writing parses the given address, checks its family
 * and reverse-resolves it to a host name, which the string base class then converts. Searching is
 * limited to Eq and Ne, which are delegated to the string processor.
 */
using System;
using System.Globalization;
using System.Net;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    internal class IPAddressPropertyValueProcessor : StringPropertyValueProcessor
    {
        /// <summary>
        /// Member values equal the matching AddressFamily values, so casting both to int compares
        /// an address's family with the configured version directly.
        /// </summary>
        internal enum IPVersion
        {
            // ReSharper disable InconsistentNaming

            IPv4 = (int)System.Net.Sockets.AddressFamily.InterNetwork,
            IPv6 = (int)System.Net.Sockets.AddressFamily.InterNetworkV6

            // ReSharper restore InconsistentNaming
        }

        private readonly IPVersion ipVersion;

        public IPAddressPropertyValueProcessor(string directoryAttribute, IPVersion ipVersion)
            : base(directoryAttribute)
        {
            this.ipVersion = ipVersion;
        }

        public override SearchFilterNode BuildSearchFilter(SearchFilterOperator searchFilterOperator, object value, AdsConnection connection)
        {
            switch (searchFilterOperator)
            {
                case SearchFilterOperator.Eq:
                case SearchFilterOperator.Ne:
                    return base.BuildSearchFilter(searchFilterOperator, value, connection);
            }

            throw new NotSupportedException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorOperatorNotSupportedPropertyTemplate,
                    SearchFilterNode.ConvertOperatorToString(searchFilterOperator),
                    PropertyDescriptor.PropertyName,
                    SearchFilterNode.ConvertOperatorsToString(
                        new [] {
                            SearchFilterOperator.Eq,
                            SearchFilterOperator.Ne,
                        })));
        }

        protected override object ConvertFromDirectoryValue(object directoryValue, AdsConnection connection)
        {
            string domainName = (string)base.ConvertFromDirectoryValue(directoryValue, connection);
            // An empty or missing host name yields null without any DNS query.
            if (String.IsNullOrEmpty(domainName))
            {
                return null;
            }

            // Get IP Address of the server.
            try
            {
                // The loop returns the first matching address in the order DNS supplies them. If
                // none matches, or resolution fails with SocketException, the property is null
                // rather than an error.
                foreach (IPAddress address in Dns.GetHostEntry(domainName).AddressList)
                {
                    if ((int)address.AddressFamily == (int)ipVersion)
                    {
                        // Link- and Site-local address aggregation was deprecated.
                        if (ipVersion == IPVersion.IPv6 && (address.IsIPv6LinkLocal || address.IsIPv6SiteLocal))
                        {
                            continue;
                        }
                        return address.ToString();
                    }
                }
                return null;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return null;
            }
        }

        protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
        {
            IPAddress ip;
            try
            {
                // A non-string value fails the cast and unparseable text fails Parse. Both land in
                // the catch and surface as ArgumentException naming the property.
                ip = IPAddress.Parse((string)propertyValue);
            }
            catch (Exception)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorInvalidSearchValueTemplate,
                        propertyValue,
                        PropertyDescriptor.PropertyName),
                    "propertyValue");
            }

            // Rejects an address of the other family, for example "::1" for a processor configured
            // for IPv4.
            if (ip == null || (int)ip.AddressFamily != (int)ipVersion)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorInvalidSearchValueTemplate,
                        propertyValue,
                        PropertyDescriptor.PropertyName),
                    "propertyValue");
            }

            IPHostEntry hostInfo;
            try
            {
                // Reverse lookup turns the address into the host name that the attribute stores. A
                // lookup failure becomes ArgumentException with the no-matching-host message.
                hostInfo = Dns.GetHostEntry(ip);
            }
            catch (System.Net.Sockets.SocketException)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture, Strings.ErrorNoMatchingHostTemplate, propertyValue),
                    "propertyValue");
            }

            return base.ConvertToDirectoryValue(hostInfo.HostName, connection);
        }
    }
}
