/*
 * Represents one Exchange server within an administrative group. It holds values copied from its
 * builder and the mailbox databases it builds at construction, with itself as their parent. The
 * exact version is derived once from the serial number, and the enum version is derived from it on
 * each read. The Exchange Web Services endpoint is looked up in the directory on first use and
 * then cached. When both an internal and an external host URI exist, the choice depends on whether
 * the current site matches the server's site.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal class ExchangeServer : ExchangeConfigurationObject
{
    private readonly ExchangeAdministrativeGroup administrativeGroup;
    private readonly AdmVersion exactVersion;
    private readonly string serialNumber;
    private readonly DN siteDN;
    private readonly string fqdn;
    private readonly string legacyExchangeDN;
    private readonly string responsibleMtaServer;
    private readonly ExchangeServerRoles roles;
    private readonly bool isFrontendServer;
    private readonly ReadOnlyCollection<ExchangeMailboxDatabase> databases;
    private UriContainer exchangeWebServicesEndpoint;

    public ExchangeServer(ExchangeServerBuilder objectBuilder, ExchangeAdministrativeGroup administrativeGroup)
        : base(objectBuilder)
    {
        this.administrativeGroup = administrativeGroup;

        this.serialNumber = objectBuilder.SerialNumber;
        // Has to follow the serialNumber assignment, because it reads that field.
        this.exactVersion = ExchangeVersionHelper.ConvertSerialNumberToVersion(serialNumber);
        this.siteDN = objectBuilder.SiteDN;
        this.fqdn = objectBuilder.Fqdn;
        this.legacyExchangeDN = objectBuilder.LegacyExchangeDN;
        this.responsibleMtaServer = objectBuilder.ResponsibleMtaServer;
        this.roles = objectBuilder.Roles;
        this.isFrontendServer = objectBuilder.IsFrontendServer;

        // Databases are built in builder order with this server as their parent, and the read-only
        // collection is fixed after construction.
        List<ExchangeMailboxDatabase> result = new List<ExchangeMailboxDatabase>(objectBuilder.MailboxDatabases.Count);
        foreach (ExchangeMailboxDatabaseBuilder databaseBuilder in objectBuilder.MailboxDatabases)
        {
            ExchangeMailboxDatabase database = databaseBuilder.BuildObject(this);
            result.Add(database);
        }
        this.databases = result.AsReadOnly();
    }

    public override ExchangeOrganization Organization =>
        administrativeGroup.Organization;

    /// <summary>
    /// Adds the serial number to the base reference's search result as a case-ignore string
    /// property, so consumers see it without another query; it is omitted when the serial is null
    /// or empty.
    /// </summary>
    public override AdmObjectReference BuildObjectReference()
    {
        AdmObjectReference reference = base.BuildObjectReference();

        if (!string.IsNullOrEmpty(serialNumber))
        {
            reference.SearchResult.Properties.Add(new AdmSearchResultProperty("serialNumber", Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new object[] { serialNumber }));
        }

        return reference;
    }

    public AdmVersion ExactVersion => exactVersion;

    /// <summary>
    /// Re-derived from exactVersion on every read.
    /// </summary>
    public ADM_EXCHANGE_VERSION Version => ExchangeVersionHelper.ConvertVersionToEnum(exactVersion);

    public string SerialNumber => serialNumber;

    public ExchangeAdministrativeGroup AdministrativeGroup => administrativeGroup;

    public DN SiteDN => siteDN;

    public string Fqdn => fqdn;

    public string LegacyExchangeDN => legacyExchangeDN;

    public string ResponsibleMtaServer => responsibleMtaServer;

    public ExchangeServerRoles Roles => roles;

    public bool IsFrontendServer => isFrontendServer;

    public ReadOnlyCollection<ExchangeMailboxDatabase> Databases => databases;

    public Uri ExchangeWebServicesEndpoint
    {
        get
        {
            var container = exchangeWebServicesEndpoint;

            // Another thread's storing of result query may be occured. This is ok.
            if (container == null)
            {
                container = FetchExchangeWebServicesEndpoint();
                // Interlocked.Exchange publishes the container atomically; concurrent first
                // callers may each run the search, and the last store wins.
                System.Threading.Interlocked.Exchange(ref exchangeWebServicesEndpoint, container);
            }

            return container.Uri;
        }
    }

    /// <summary>
    /// Wrapping the URI lets a fetched null be cached: a null field means not fetched yet, while a
    /// container holding null means neither host name was usable.
    /// </summary>
    private class UriContainer
    {
        private readonly Uri uri;

        public UriContainer(Uri uri)
        {
            this.uri = uri;
        }

        public Uri Uri
        {
            get
            {
                return uri;
            }
        }
    }

    private UriContainer FetchExchangeWebServicesEndpoint()
    {
        // Searches below this server's own ADs path for EWS virtual directory objects, following
        // subordinate and external referrals and loading only the two host-name attributes; the
        // iterator is disposed when the block ends.
        using (ISearchResultIterator it = DirectorySearcherBuilder.Default(BuildAdsPath()).
            ReferralChasing(Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_SUBORDINATE | Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_EXTERNAL).
            AddPropertiesToLoad(new[] { "msExchInternalHostName", "msExchExternalHostName" }).
            Criteria(new Criteria().AddType("msExchWebServicesVirtualDirectory")).
            Build().
            ExecuteSearch())
        {
            AdmSearchResult[] results = it.FetchAll();
            Uri internalHostName = null;
            Uri externalHostName = null;

            // Only the first result is used when several virtual directories exist; with none,
            // both URIs stay null and a null Uri is cached.
            if (results.Length != 0)
            {
                AdmSearchResult result = results[0];

                if (result.Properties.Contains("msExchInternalHostName"))
                {
                    // A value that is not a valid absolute URI raises UriFormatException and is
                    // treated as absent; the external host name below gets the same treatment.
                    try
                    {
                        internalHostName = new Uri((string)result.Properties["msExchInternalHostName"].Value);
                    }
                    catch (UriFormatException)
                    {
                    }
                }

                if (result.Properties.Contains("msExchExternalHostName"))
                {
                    try
                    {
                        externalHostName = new Uri((string)result.Properties["msExchExternalHostName"].Value);
                    }
                    catch (UriFormatException)
                    {
                    }
                }
            }

            // When only one host name parsed, it is used regardless of site; if neither parsed,
            // the container holds null.
            if (internalHostName == null)
            {
                return new UriContainer(externalHostName);
            }

            if (externalHostName == null)
            {
                return new UriContainer(internalHostName);
            }

            // When both exist, the internal URI is chosen if the current site name equals the leaf
            // value of the server's site DN, ignoring case; otherwise the external one is chosen.
            // For example, a site DN whose leaf value is Berlin and a current site of berlin give
            // the internal URI.
            string currentSiteName = Interop.SafeNativeMethods.GetSiteName(null);

            if (StringComparer.OrdinalIgnoreCase.Equals(currentSiteName, siteDN.Leaf.Value))
            {
                return new UriContainer(internalHostName);
            }
            else
            {
                return new UriContainer(externalHostName);
            }
        }
    }
}
