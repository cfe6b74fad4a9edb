/*
 * Holds a service host's DNS name and version string, set once in the constructor and exposed
 * read-only; the constructor stores whatever it is given, null included.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class AdaxesServiceInfo
    {
        private string dnsHostName;
        private string version;

        public AdaxesServiceInfo(string dnsHostName, string version)
        {
            this.dnsHostName = dnsHostName;
            this.version = version;
        }

        public string DnsHostName
        {
            get
            {
                return this.dnsHostName;
            }
        }

        public string Version
        {
            get
            {
                return version;
            }
        }
    }
}
