/*
 * Turns a directory identifier into one that names a concrete server. It first checks that the
 * server responds. If the domain has a configured list of allowed domain controllers, it returns
 * the first available one. Otherwise it takes a host from the server's root DSE, and appends the
 * input's port, if any. That host is a writable domain controller found by a native lookup when
 * the root DSE reports a given capability and its domain name matches the input server. In every
 * other case, including a failed lookup, it is the root DSE's DNS host name.
 */
namespace Daldalio.Adaxes.Directory
{
    using System;
    using Configuration;
    using ServerInfo;

    internal class DirectoryIdentifierResolver : IDirectoryIdentifierResolver
    {
        #region Instance Fields

        /// <summary>
        /// Supplies the per-domain allowed domain controller lists, which are consulted before any
        /// root DSE read.
        /// </summary>
        private Configuration.ManagedDomainConfigurationSettings configurationSettings;

        #endregion

        #region Public Constructors

        public DirectoryIdentifierResolver(ManagedDomainConfigurationSettings configurationSettings)
        {
            this.configurationSettings = configurationSettings;
        }

        #endregion

        #region IDirectoryIdentifierResolver Members

        /// <summary>
        /// Returns a resolved directory identifier for the specified directory identifier. If allowed
        /// domain controllers are configured for the domain, the first available one is returned.
        /// Otherwise, this method returns a directory identifier with the FQDN of a domain controller.
        /// </summary>
        /// <param name="directoryId">The directory identifier to resolve.</param>
        /// <returns>The resolved directory identifier.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="directoryId"/> is null.</exception>
        public NtdsDirectoryIdentifier ResolveDirectoryIdentifier(NtdsDirectoryIdentifier directoryId)
        {
            if (directoryId == null)
            {
                throw new ArgumentNullException(nameof(directoryId));
            }

            // Runs before the allowed-list lookup and the root DSE read, so every path below
            // starts from a server that has been checked.
            ServerInfoFactory.EnsureServerIsAlive(directoryId);

            // Looked up by host without port, so "dc1:636" and "dc1" find the same allowed list.
            AllowedDCCollection allowedDCCollection = configurationSettings.GetAllowedDomainControllers(directoryId.ServerWithoutPort);
            if (allowedDCCollection != null)
            {
                // Null means the input had no port; otherwise the chosen allowed controller is
                // asked for with the same port.
                int? port = directoryId.HasNoPort ? null : (int?)directoryId.PortNumber;
                return allowedDCCollection.GetFirstAvailableDC(port);
            }

            string host;
            NtdsRootDse rootDSE = NtdsRootDse.GetRootDse(directoryId);
            // A writable controller is located natively only when this capability is advertised
            // and the identifier names the domain itself rather than a single server.
            if (rootDSE.SupportedCapabilities.Contains("1.2.840.113556.1.4.1920"))
            {
                string domainDnsName = directoryId.ServerWithoutPort;
                // Compared case-insensitively, so "CORP" and "corp" both count as naming the
                // domain.
                if (StringComparer.OrdinalIgnoreCase.Equals(rootDSE.DomainName, domainDnsName))
                {
                    try
                    {
                        host = Interop.SafeNativeMethods.GetDomainControllerInfo(
                            null,
                            domainDnsName,
                            null,
                            Interop.LookupDCFlags.DS_WRITABLE_REQUIRED).ExtractDomainControllerName()
                        ;
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // A failed native lookup falls back to the server that answered the root
                        // DSE query instead of failing the whole resolution.
                        host = rootDSE.DnsHostname;
                    }
                }
                else
                {
                    host = rootDSE.DnsHostname;
                }
            }
            else
            {
                host = rootDSE.DnsHostname;
            }

            // The port is read again from the raw server string; for example, host H and input
            // "corp:636" give "H:636", and an input without a port gives just H.
            int? serverPort = NtdsDirectoryIdentifier.GetPort(directoryId.Server);
            String server = serverPort == null ? host : host + ":" + serverPort.Value;

            // The result is marked as a fully qualified DNS host name, because each branch above
            // yields a DNS host name.
            return new NtdsDirectoryIdentifier(server, fullyQualifiedDnsHostName: true, connectionLess: false);
        }

        #endregion
    }
}
