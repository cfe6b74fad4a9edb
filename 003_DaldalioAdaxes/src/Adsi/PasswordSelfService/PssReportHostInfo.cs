/*
 * Value object pairing a client-context host name with a UI host name. Equality compares both
 * names case-insensitively with ordinal rules, and the hash uses the same comparer so equal
 * instances hash alike.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    [Serializable]
    class PssReportHostInfo
    {
        string clientContextHost;
        string uiHost;

        public PssReportHostInfo(string clientContextHost, string uiHost)
        {
            this.clientContextHost = clientContextHost;
            this.uiHost = uiHost;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj == this)
            {
                return true;
            }
            PssReportHostInfo other = obj as PssReportHostInfo;
            if (other == null)
            {
                // Different types
                return false;
            }

            // Example: HostA with ui equals hosta with UI; two null uiHost values also count as
            // equal.
            return (StringComparer.OrdinalIgnoreCase.Equals(this.clientContextHost, other.clientContextHost) &&
                StringComparer.OrdinalIgnoreCase.Equals(this.uiHost, other.uiHost));
        }

        public override int GetHashCode()
        {
            // Starts from a fixed seed and XORs in each host's case-insensitive hash, skipping a
            // null uiHost. clientContextHost must be non-null here, since the comparer's
            // GetHashCode rejects null.
            int hashCode = 0x21641A4;
            hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.clientContextHost);
            if (this.uiHost != null)
            {
                hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.uiHost);
            }
            return hashCode;
        }

        public string ClientContextHost
        {
            get { return this.clientContextHost; }
        }

        public string UIHost
        {
            get { return this.uiHost; }
        }
    }
}
