/*
 * Turns a directory identifier into a fully qualified domain controller host name. If
 * configuration lists allowed DCs for the server name, the first available one is returned.
 * Otherwise the server's root DSE supplies the host name, with an extra live lookup when the
 * identifier names the domain itself, and the port from the original identifier is carried over to
 * the result.
 */
namespace Daldalio.Adaxes.Directory.Ldap
{
    using System;
    using System.DirectoryServices.Protocols;
    using System.Runtime.InteropServices;
    using ServerInfo;
    using System.Linq;
    using Interop;
    using Adaxes.Ldap;
    using Utils;
    using Connectors.OnPremise;

    internal class DirectoryIdentifierResolver : IDirectoryIdentifierResolver
    {
        private readonly Configuration.ManagedDomainConfigurationSettings configurationSettings;


        public DirectoryIdentifierResolver(Configuration.ManagedDomainConfigurationSettings configurationSettings)
        {
            this.configurationSettings = configurationSettings;
        }


        public NtdsDirectoryIdentifier ResolveDirectoryIdentifier(NtdsDirectoryIdentifier directoryId)
        {
            if (directoryId == null)
            {
                throw new ArgumentNullException(nameof(directoryId));
            }

            Configuration.AllowedDCCollection allowedDomainControllers =
                this.configurationSettings.GetAllowedDomainControllers(directoryId.ServerWithoutPort);

            int? portInIdentifier = NtdsDirectoryIdentifier.GetPort(directoryId.Server);

            if (allowedDomainControllers != null)
            {
                // An identifier flagged HasNoPort passes null, so the DC list chooses the port.
                // Otherwise the parsed port is passed, and that port may itself be null.
                int? portFromDirectoryId = directoryId.HasNoPort ? null : portInIdentifier;
                try
                {
                    return allowedDomainControllers.GetFirstAvailableDC(portFromDirectoryId);
                }
                catch (COMException exception) when (exception.HResult == ComHresult.FromWin32(8207)) // 8207 = No server available.
                {
                    // The server is marked down before the exception is rethrown, so the failure
                    // is recorded even though the caller still receives it.
                    OnPremiseServerInfoFactory.MarkServerAsDown(directoryId);
                    throw;
                }
            }

            NtdsRootDse rootDse = OnPremiseServerInfoFactory.GetServerInfo(directoryId).RootDse;

            string dnsHostName;

            // The extra bind happens only when the root DSE lists the capability tested here and
            // its domain name equals the requested server name, ignoring case. That is the case
            // where the identifier is a domain name rather than a host. The connection asks the
            // locator for a writeable DC and reads dnsHostName from the root entry.
            if (rootDse.SupportedCapabilities.Contains("1.2.840.113556.1.4.1920") && StringComparer.OrdinalIgnoreCase.Equals(rootDse.DomainName, directoryId.ServerWithoutPort))
            {
                try
                {
                    using LdapConnection connection = new LdapConnectionBuilder(directoryId)
                        .AutoBind(false)
                        .LocatorFlag(LocatorFlags.WriteableRequired)
                        .Build();
                    dnsHostName = LdapSearchHelper.GetTextValue(new LdapSearchHelper(connection)
                        .FetchSingleEntry(string.Empty, true, new string[] { "dnsHostName" }),
                        "dnsHostName", true);
                }
                catch (DirectoryException)
                {
                    // A DirectoryException from that bind or search falls back to the host name
                    // already held in the root DSE.
                    dnsHostName = rootDse.DnsHostname;
                }
            }
            else
            {
                dnsHostName = rootDse.DnsHostname;
            }

            string newIdentifier;
            // Example: "corp.example:636" resolving to host "dc1.corp.example" gives
            // "dc1.corp.example:636". With no port, the bare host name is used.
            if (portInIdentifier != null)
            {
                newIdentifier = dnsHostName + ":" + portInIdentifier.Value;
            }
            else
            {
                newIdentifier = dnsHostName;
            }

            return new NtdsDirectoryIdentifier(newIdentifier, fullyQualifiedDnsHostname: true, connectionless: false);
        }
    }
}
