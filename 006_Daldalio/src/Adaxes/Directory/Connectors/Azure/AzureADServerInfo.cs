/*
 * Describes an Azure AD domain as a directory server. The server, domain and forest names are all
 * the domain name, and the root DSE exposes one naming context derived from that name. The schema
 * is a shared instance, and the maximum query page size is 999.
 */
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal class AzureADServerInfo : IDirectoryServerInfo
{
    private readonly string domainName;
    private readonly AzureADDirectoryRootDse rootDse;
    private readonly AzureADQueryPolicies queryPolicies;

    private const int maxPageSize = 999;

    public AzureADServerInfo(string domainName)
    {
        this.domainName = domainName;
        // The root DSE and query policy objects are built once per server info and returned as
        // they are by the properties.
        rootDse = new AzureADDirectoryRootDse(domainName);
        queryPolicies = new AzureADQueryPolicies();
    }

    public string Server => domainName;

    public string DomainName => domainName;

    public string ForestName => domainName;

    public IDirectoryRootDse RootDse => rootDse;

    public IDirectorySchema DirectorySchema => AzureADDirectorySchema.Instance;

    public IDirectoryServerQueryPolicies QueryPolicies => queryPolicies;

    private class AzureADDirectoryRootDse : IDirectoryRootDse
    {
        private readonly string domainName;
        private readonly string defaultNamingContext;
        private readonly ReadOnlyCollection<string> namingContexts;

        public AzureADDirectoryRootDse(string domainName)
        {
            this.domainName = domainName;

            defaultNamingContext = Transform.CreateDefaultNamingContext(domainName);
            // The default naming context is the only naming context listed.
            namingContexts = new ReadOnlyCollection<string>([defaultNamingContext]);
        }

        public string DnsHostname => domainName;

        public string DefaultNamingContext => defaultNamingContext;

        public ReadOnlyCollection<string> NamingContexts => namingContexts;

        /// <summary>
        /// The highest committed USN comes from the root DSE of the backend directory identified by
        /// BackendInfo, not from Azure AD. It is read over a pooled LDAP connection that the using
        /// block disposes.
        /// </summary>
        public long FetchHighestCommittedUsn()
        {
            BackendInfo backendInfo = BackendInfo.Instance;
            using (ILdapConnection conn = LdapConnectionPool.Instance.GetConnection(backendInfo.DirectoryIdentifier, (ADS_AUTHENTICATION_ENUM)0, nameof(AzureADDirectoryRootDse)))
            {
                return NtdsRootDse.GetRootDse(conn).HighestCommittedUsn;
            }
        }
    }

    private class AzureADQueryPolicies : IDirectoryServerQueryPolicies
    {
        public AzureADQueryPolicies()
        {
        }

        /// <summary>
        /// Every instance reports the same 999-entry page size from the outer constant.
        /// </summary>
        public int MaxPageSize => maxPageSize;
    }
}
