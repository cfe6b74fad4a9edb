namespace Daldalio.Adaxes.Adsi
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Directory;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

    /// <summary>
    /// Holds Microsoft Lync-related routines.
    /// </summary>
    internal static class AdmLyncHelper
    {
        private const int HResultPropertyNotFound = -2147463155;

        private const int ErrorDsNoSuchObject = 8240;

        /// <summary>
        /// Gets the list of information about available Lync Pools by given domain.
        /// </summary>
        /// <param name="managedDomainObj">
        /// The managed domain to search Lync Pools in.
        /// </param>
        public static IAdmLyncPoolInfo[] FindAvailableLyncPools(IAdmObject managedDomainObj)
        {
            // Pools are found by objectCategory in two locations, the configuration partition and
            // the domain's System container.
            string filter = string.Format(CultureInfo.InvariantCulture,
                "({0}={1})",
                SchemaPropertyNames.ObjectCategory,
                ObjectSchemaClassNames.Msrtcsip_Pool);

            IAdmObject managedDomainObjPl = managedDomainObj.AsNonPipelined();
            DN managedDomainDN = new DN(managedDomainObjPl.ObjectInfo.Path.DN);
            // The leaf RDN value of the managed domain DN serves as the domain name for server
            // lookup and paths.
            string mdName = managedDomainDN.Leaf.Value;

            string[] attributesToLoad = new string[]
                {
                    SchemaPropertyNames.Msrtcsip_PoolDisplayName,
                    SchemaPropertyNames.DnsHostName
                };

            AdsPath[] containers = new AdsPath[]
                {
                    GetLyncConfigurationContainerPath(mdName),
                    GetLyncSystemConfigurationContainerPath(mdName)
                };

            // FQDN keys without case sensitivity remove duplicate pools found in both containers.
            // The first one found, from the configuration partition, is kept.
            Dictionary<string, IAdmLyncPoolInfo> lyncPools =
                new Dictionary<string, IAdmLyncPoolInfo>(StringComparer.OrdinalIgnoreCase);

            foreach (AdsPath containerPath in containers)
            {
                AdmSearchResult[] srs = Search(
                    managedDomainObjPl,
                    containerPath,
                    ADS_SCOPEENUM.ADS_SCOPE_SUBTREE,
                    filter,
                    ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER,
                    attributesToLoad);

                // Search returns null when a container does not exist, so a missing location is
                // skipped instead of failing.
                if (srs != null && srs.Length != 0)
                {
                    foreach (AdmSearchResult sr in srs)
                    {
                        AdmLyncPoolInfo lyncPoolInfo = new AdmLyncPoolInfo(sr);
                        if (!lyncPools.ContainsKey(lyncPoolInfo.Fqdn))
                        {
                            lyncPools[lyncPoolInfo.Fqdn] = lyncPoolInfo;
                        }
                    }
                }
            }

            // Throws a "no such object" COM error when no pools are found in either location, so
            // callers never receive an empty array.
            if (lyncPools.Count == 0)
            {
                throw new ComExceptionBuilder(
                    ComHresult.FromWin32(ErrorDsNoSuchObject), null).CreateException();
            }

            IAdmLyncPoolInfo[] poolsArray = new IAdmLyncPoolInfo[lyncPools.Count];
            lyncPools.Values.CopyTo(poolsArray, 0);
            return poolsArray;
        }

        /// <summary>
        /// Gets the FQDN of Lync Pool of the given user.
        /// </summary>
        /// <param name="user">
        /// The user to retrieve Lync Pool DN for.
        /// </param>
        public static string GetLyncPoolFqdn(IAdmObject user)
        {
            string primaryHomeServerDN = AdsiHelper.GetAttributeValue<string>(
                user, SchemaPropertyNames.Msrtcsip_PrimaryHomeServer, null);

            if (string.IsNullOrEmpty(primaryHomeServerDN))
            {
                throw new DirectoryComException(Strings.ErrorFailedToGetLyncPoolFqdn,
                    HResultPropertyNotFound);
            }

            DN primaryHomeServerPoolDN = new DN(primaryHomeServerDN);

            // Walks from the home server DN up through its parents until an object of class pool
            // is reached. The root RDN itself is never bound. If no pool is found, the method
            // throws the same error as for a missing attribute.
            while (primaryHomeServerPoolDN.Rdns.Count > 1)
            {
                IAdmObject ob = AdmObjectBinder.BindToObject(new AdsPath(
                    "Adaxes", null,
                    primaryHomeServerPoolDN.ToString()), user.ObjectInfo.ClientContext, false, null);

                if (string.Compare(((IADs)ob).Class, ObjectSchemaClassNames.Msrtcsip_Pool,
                    StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return (string)((IADs)ob).Get(SchemaPropertyNames.DnsHostName);
                }

                primaryHomeServerPoolDN = primaryHomeServerPoolDN.Parent;
            }

            throw new DirectoryComException(Strings.ErrorFailedToGetLyncPoolFqdn,
                HResultPropertyNotFound);
        }

        /// <summary>
        /// Gets the absolute path to a container with Lync Pools.
        /// The container is located in Microsoft Lync configuration partition on the Domain Controller.
        /// </summary>
        /// <param name="domainName">
        /// The name of a domain to retrieve the container for.
        /// </param>
        private static AdsPath GetLyncConfigurationContainerPath(string domainName)
        {
            // The pool paths are built from the RootDSE naming contexts of the domain's server.
            // The AdsPath names the domain and no specific server.
            RootDseLdapInfo rootDse = ServerInfoFactory.GetServerInfo(domainName).RootDse;
            DN dn = new DN(rootDse.ConfigurationNamingContext);
            dn.AddLeaf("CN=Services");
            dn.AddLeaf("CN=RTC Service");
            dn.AddLeaf("CN=Pools");

            // Don't specify server here, this allows tv-partner->app-partner communications
            return new AdsPath(domainName, dn.ToString());
        }

        /// <summary>
        /// Gets the absolute path to a container with Lync Pools.
        /// The container is located on the given domain in system partition.
        /// </summary>
        /// <param name="domainName">
        /// The name of a domain to retrieve the container for.
        /// </param>
        private static AdsPath GetLyncSystemConfigurationContainerPath(string domainName)
        {
            RootDseLdapInfo rootDse = ServerInfoFactory.GetServerInfo(domainName).RootDse;
            DN dn = new DN(rootDse.DefaultNamingContext);
            dn.AddLeaf("CN=System");
            dn.AddLeaf("CN=Microsoft");
            dn.AddLeaf("CN=RTC Service");
            dn.AddLeaf("CN=Pools");

            // Don't specify server here, this allows tv-partner->app-partner communications
            return new AdsPath(domainName, dn.ToString());
        }

        /// <summary>
        /// Search for objects in the directory.
        /// </summary>
        /// <param name="obj">
        /// The Adaxes object used to define target location of the search.
        /// </param>
        /// <param name="searchFromPath">
        /// Absolute path of the directory service object defining the directory subtree
        /// where the search should start.
        /// </param>
        /// <param name="scope">
        /// Defines the scope of search within the directory.
        /// </param>
        /// <param name="filter">
        /// Ldap-like filter string.
        /// </param>
        /// <param name="chaseReferrals">
        /// Whether to chase referrals from the directory server.
        /// </param>
        /// <param name="propertiesToLoad">
        /// String array containing properties names to load.
        /// </param>
        private static AdmSearchResult[] Search(IAdmObject obj,
            AdsPath searchFromPath,
            ADS_SCOPEENUM scope,
            string filter,
            ADS_CHASE_REFERRALS_ENUM chaseReferrals,
            string[] propertiesToLoad)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            DirectorySearcher searchForm = new DirectorySearcher(obj.ObjectInfo.ClientContext, obj.Pipelined);
            searchForm.SearchParameters.BaseObjectPath = searchFromPath;
            searchForm.SearchParameters.SearchScope = scope;
            searchForm.SearchParameters.Filter = filter;
            searchForm.SearchParameters.PropertiesToLoad.AddRange(propertiesToLoad);
            searchForm.SearchParameters.ReferralChasing = chaseReferrals;
            // The object handles directory request errors, so it must implement
            // IDirectoryRequestErrorHandler, or the cast throws.
            searchForm.SearchParameters.ErrorHandler = (IDirectoryRequestErrorHandler)obj;

            using (ISearchResultIterator i = searchForm.ExecuteSearch())
            {
                try
                {
                    return ((IAdmSearchResultIterator)i).FetchAll();
                }
                catch (COMException ex)
                {
                    // A missing base container produces null. Any other COM error propagates.
                    if (ex.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                    {
                        return null;
                    }

                    throw;
                }
            }
        }
    }
}
