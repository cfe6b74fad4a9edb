/*
 * Immutable record of a service instance: its Guid, DNS host name and version string are set once
 * by the constructor and exposed through read-only properties, with no validation of any value.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Common
{
    public class AdaxesServiceInfo
    {
        private readonly Guid id;
        private readonly string dnsHostName;
        private readonly string version;

        public AdaxesServiceInfo(Guid id, string dnsHostName, string version)
        {
            this.id = id;
            this.dnsHostName = dnsHostName;
            this.version = version;
        }

        public Guid Id { get { return this.id; } }
        public string DnsHostName { get { return this.dnsHostName; } }
        public string Version { get { return this.version; } }
    }
}
