/*
 * Builds readable names for directory objects from distinguished names. The trailing run of dc
 * RDNs is treated as the domain, joined into a dotted name and shown through
 * DomainDisplayNameProvider, while the other RDNs form a backslash-separated path from the domain
 * down to the leaf. Each string overload parses the DN and returns the input unchanged if parsing
 * throws InvalidDNException. Each DN overload returns an empty string for a null or empty DN.
 * Example for "CN=John,OU=Sales,DC=corp,DC=example": the name-only form is "John", the domain form
 * adds the domain shown in parentheses, and the path form adds that domain followed by "\Sales".
 */
using System;
using System.Linq;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Utils
{
    public static class DisplayNameBuilder
    {
        public static string GetNameOnly(string dn, IAdmServiceContext ctx)
        {
            try
            {
                return GetNameOnly(new DN(dn), ctx);
            }
            catch (InvalidDNException)
            {
                return dn;
            }
        }

        public static string GetNameOnly(DN dn, IAdmServiceContext ctx)
        {
            if (dn == null || dn.Rdns.Count == 0)
                return string.Empty;

            int dcCount = GetDcCount(dn);

            // Only the leaf value is used, with its non-readable suffix removed; a DN made only of
            // dc RDNs yields the domain display name instead.
            var displayName = GetObjectDisplayName(dn, dcCount, null, ctx);
            return displayName;
        }

        public static string GetNameWithDomain(string dn, IAdmServiceContext ctx)
        {
            try
            {
                return GetNameWithDomain(new DN(dn), ctx);
            }
            catch (InvalidDNException)
            {
                return dn;
            }
        }

        public static string GetNameWithDomain(DN dn, IAdmServiceContext ctx)
        {
            if (dn == null || dn.Rdns.Count == 0)
                return string.Empty;

            int dcCount = GetDcCount(dn);
            string domainNameFromDn = GetDomainName(dn, dcCount);

            // A DN that is only a domain, such as "DC=corp,DC=example", shows just the domain
            // display name.
            if (dn.Rdns.Count == dcCount)
                return GetDomainNameFromFqdn(domainNameFromDn, ctx, false);

            var displayName = GetObjectDisplayName(dn, dcCount, domainNameFromDn, ctx);

            // Without dc RDNs, such as "CN=John,OU=Sales", only the leaf name is returned.
            if (!string.IsNullOrEmpty(domainNameFromDn))
                return displayName + " (" + GetDomainNameFromFqdn(domainNameFromDn, ctx, false) + ')';
            else
                return displayName;
        }

        public static string GetNameWithPath(string dn, IAdmServiceContext ctx)
        {
            try
            {
                return GetNameWithPath(new DN(dn), ctx);
            }
            catch (InvalidDNException)
            {
                return dn;
            }
        }

        public static string GetNameWithPath(DN dn, IAdmServiceContext ctx)
        {
            if (dn == null || dn.Rdns.Count == 0)
                return string.Empty;

            int dcCount = GetDcCount(dn);
            string domainNameFromDn = GetDomainName(dn, dcCount);

            if (dn.Rdns.Count == dcCount)
                return GetDomainNameFromFqdn(domainNameFromDn, ctx, false);

            var displayName = GetObjectDisplayName(dn, dcCount, domainNameFromDn, ctx);

            string canonicalNameFromDn = null;
            // Starting the path at index 1 leaves the leaf out, because it is already shown before
            // the parentheses.
            if (dn.Rdns.Count > dcCount)
            {
                canonicalNameFromDn = GetCanonicalName(dn, 1, dcCount, domainNameFromDn, ctx);
            }

            // A DN with no dc RDNs and only a leaf yields an empty path, so no parentheses are
            // added.
            if (!string.IsNullOrEmpty(canonicalNameFromDn))
                return displayName + " (" + canonicalNameFromDn + ')';
            else
                return displayName;
        }

        public static string GetCanonicalName(string dn, IAdmServiceContext ctx)
        {
            try
            {
                return GetCanonicalName(new DN(dn), ctx);
            }
            catch (InvalidDNException)
            {
                return dn;
            }
        }

        public static string GetCanonicalName(DN dn, IAdmServiceContext ctx)
        {
            if (dn == null || dn.Rdns.Count == 0)
                return string.Empty;

            int dcCount = GetDcCount(dn);
            string domainNameFromDn = GetDomainName(dn, dcCount);

            // Start index 0 keeps the leaf, giving the full path such as the domain, then
            // "\Sales\John".
            return GetCanonicalName(dn, 0, dcCount, domainNameFromDn, ctx);
        }

        public static string GetConfigObjectName(string dn, string backendRootDN)
        {
            try
            {
                return GetConfigObjectName(new DN(dn), new DN(backendRootDN));
            }
            catch (InvalidDNException)
            {
                // Either DN failing to parse falls back to the generic path form of dn, which
                // itself returns the raw string if dn is invalid.
                return GetNameWithPath(dn, null);
            }
        }

        public static string GetConfigObjectName(DN dn, DN backendRootDN)
        {
            if (dn == null || dn.Rdns.Count == 0 ||
				backendRootDN == null || backendRootDN.Rdns.Count == 0)
            {
                return GetNameWithPath(dn, ctx: null);
            }

            if (dn.Equals(backendRootDN))
                return GetNameOnly(dn, ctx: null);

            // Objects outside the backend root are shown with their full path, without a service
            // context.
            if (!dn.IsDescendantOf(backendRootDN))
                return GetNameWithPath(dn, ctx: null);

            DN normalizedDn = new DN();
            // The RDNs to keep are the first countDiff entries, counted from the leaf, that lie
            // below the backend root; the root's own RDNs are dropped.
            int countDiff = dn.Rdns.Count - backendRootDN.Rdns.Count;

            for (int i = 0; i < countDiff; i++)
            {
                normalizedDn.AddParent(dn.Rdns[i]);
            }

            // A single remaining dc RDN is returned as its raw value rather than being looked up
            // as a domain.
            if (normalizedDn.Rdns.Count == 1 &&
                StringComparer.OrdinalIgnoreCase.Equals(normalizedDn.Rdns[0].Type, "dc"))
                return normalizedDn.Rdns[0].Value;

            return GetNameWithPath(normalizedDn, null);
        }

        public static string GetUserDisplayName(string displayName, string username)
        {
            // Example: "Jane Doe" with "jdoe" gives "Jane Doe (jdoe)"; if either is empty, the
            // other is returned alone, and if both are empty, the result is empty.
            if (!string.IsNullOrEmpty(displayName) && !string.IsNullOrEmpty(username))
            {
                return displayName + " (" + username + ')';
            }
            else if (!String.IsNullOrEmpty(displayName))
            {
                return displayName;
            }
            else if (!String.IsNullOrEmpty(username))
            {
                return username;
            }
            return String.Empty;
        }

        public static string GetDomainName(string dn, IAdmServiceContext ctx)
        {
            try
            {
                return GetDomainName(new DN(dn), ctx);
            }
            catch (InvalidDNException)
            {
                return dn;
            }

        }

        public static string GetDomainName(DN dn, IAdmServiceContext ctx)
        {
            if (dn == null || dn.Rdns.Count == 0)
                return string.Empty;

            int dcCount = GetDcCount(dn);
            // Returns an empty string when the DN has no trailing dc RDNs, because empty input
            // passes straight through GetDomainNameFromFqdn.
            return GetDomainNameFromFqdn(GetDomainName(dn, dcCount), ctx, false);
        }

        public static string GetDomainNameFromFqdn(string fqdn, IAdmServiceContext ctx, bool quotesIfHasSpaces)
        {
            // Null or empty input is returned as is, so callers may get null back.
            if (String.IsNullOrEmpty(fqdn))
                return fqdn;

            string res = DomainDisplayNameProvider.GetDomainDisplayName(ctx, fqdn);

            if (quotesIfHasSpaces)
            {
                // Quoting only applies when asked for and when the display name contains
                // whitespace, as in 'My Domain'.
                if (res.Any(c => Char.IsWhiteSpace(c)))
                    return '\'' + res + '\'';
            }

            return res;
        }


        /// <summary>
        /// Counts only the run of dc RDNs at the root end; "DC=a,OU=b,DC=c" gives 1, because the
        /// scan stops at OU.
        /// </summary>
        private static int GetDcCount(DN dn)
        {
            int dcCount = 0;
            for (int i = dn.Rdns.Count - 1; i >= 0; i--)
            {
                if (!StringComparer.OrdinalIgnoreCase.Equals(dn.Rdns[i].Type, "dc"))
                    break;

                dcCount++;
            }
            return dcCount;
        }

        private static string GetDomainName(DN dn, int dcCount)
        {
            if (dcCount == 0)
                return string.Empty;

            StringBuilder builder = new StringBuilder();
            // Walks the dc RDNs from the leaf side toward the root, giving "corp.example" for
            // "...,DC=corp,DC=example", with dots only between parts.
            for (int i = dn.Rdns.Count - dcCount; i < dn.Rdns.Count; i++)
            {
                builder.Append(dn.Rdns[i].Value);
                if (i != dn.Rdns.Count - 1)
                    builder.Append('.');
            }
            return builder.ToString();
        }

        private static string GetObjectDisplayName(DN dn, int dcCount, string optionalDomainName, IAdmServiceContext ctx)
        {
            if (dn.Rdns.Count == dcCount)
            {
                return GetDomainNameFromFqdn(optionalDomainName ?? GetDomainName(dn, dcCount), ctx, false);
            }
            else
            {
                return Transform.RemoveNonReadableSuffixFromRdnValue(dn.Leaf.Value);
            }
        }

        private static string GetCanonicalName(DN dn, int startIndex, int dcCount, string domainName, IAdmServiceContext ctx)
        {
            StringBuilder builder = new StringBuilder();
            // The number of non-dc RDNs included in the path; it decides whether a separator
            // follows the domain.
            int rdnCount = dn.Rdns.Count - dcCount - startIndex;

            if (!string.IsNullOrEmpty(domainName))
            {
                builder.Append(GetDomainNameFromFqdn(domainName, ctx, false));
                if (rdnCount > 0)
                    builder.Append('\\');
            }

            // Walks from the RDN just above the domain down to startIndex, so the path reads from
            // root to leaf.
            for (int i = dn.Rdns.Count - dcCount - 1; i >= startIndex; i--)
            {
                // The suffix is stripped only from the leaf and only when the leaf is part of the
                // path.
                string name = i == 0 && startIndex == 0
                    ? Transform.RemoveNonReadableSuffixFromRdnValue(dn.Rdns[i].Value)
                    : dn.Rdns[i].Value;
                builder.Append(name);
                if (i != startIndex)
                    builder.Append('\\');
            }
            return builder.ToString();
        }
    }
}
