/*
 * Finds pool objects for a domain, and resolves the DNS host name of a user's pool, through
 * directory lookups. FindAvailableLyncPools builds two container paths from the domain's
 * on-premises RootDSE. It searches each path for msRTCSIP-Pool objects through Search and merges
 * the results by FQDN. GetLyncPoolFqdn starts from the DN in msRTCSIP-PrimaryHomeServer and walks
 * upward until it binds an object of that class. Both methods report a missing object by throwing
 * COM exceptions built from the two error-code constants.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;

namespace Daldalio.Adaxes.Adsi.Utils
{
  internal static class AdmLyncHelper
  {
    /// <summary>
    /// Converted to an HRESULT and used in two ways: to throw when no pool can be found, and to
    /// recognise a missing search base inside Search.
    /// </summary>
    private const int ErrorDsNoSuchObject = 8240;
    private const int AdsPropertyNotFound = unchecked((int)0x8000500D);

    public static IAdmLyncPoolInfo[] FindAvailableLyncPools(IAdmObject domain)
    {
      // AzureAD domains fail here, before any path is built, with the same no-such-object error
      // that an empty search result produces.
      if (domain is IAdmManagedDomain { DomainType: DirectoryType.AzureAD })
      {
        throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsNoSuchObject), null).CreateException();
      }

      // Search later passes this object's Pipelined flag and client context to the searcher
      // builder, so the non-pipelined form is what drives both container searches.
      domain = domain.AsNonPipelined();

      DN domainDn = new(domain.ObjectInfo.Path.DN);
      // The value of the domain DN's leaf RDN becomes the domain name. It is used for the
      // server-info lookup and is stored in each AdsPath.
      string tenantName = domainDn.Leaf.Value;

      AdsPath[] lookupPaths =
      [
        GetLyncConfigurationContainerPath(tenantName),
        GetLyncSystemConfigurationContainerPath(tenantName)
      ];

      // Keys are pool FQDNs compared ignoring case. A pool found under both containers is kept
      // once, as the copy from the configuration container, because that container is searched
      // first.
      var pools = new Dictionary<string, IAdmLyncPoolInfo>(StringComparer.OrdinalIgnoreCase);

      var criteria = new Criteria()
        .AddType("msRTCSIP-Pool");
      string[] propertiesToLoad = ["msRTCSIP-PoolDisplayName", "dnsHostName"];

      foreach (AdsPath basePath in lookupPaths)
      {
        var searchResults = Search(domain, basePath, criteria, propertiesToLoad);
        // Search returns null when a base container does not exist. Both that case and an empty
        // result move on to the next container.
        if (searchResults.IsNullOrEmpty())
        {
          continue;
        }

        foreach (var searchResult in searchResults)
        {
          var pool = new AdmLyncPoolInfo(searchResult);

          if (!pools.ContainsKey(pool.Fqdn))
          {
            pools[pool.Fqdn] = pool;
          }
        }
      }

      // The method throws only when neither container yields a pool.
      if (pools.Count == 0)
      {
        throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsNoSuchObject), null).CreateException();
      }

      IAdmLyncPoolInfo[] result = new IAdmLyncPoolInfo[pools.Count];
      pools.Values.CopyTo(result, 0);

      return result;
    }

    public static string GetLyncPoolFqdn(IAdmObject user)
    {
      string primaryHomeServer = AdsiHelper.GetAttributeValue<string>(user, "msRTCSIP-PrimaryHomeServer", null, false);

      if (string.IsNullOrEmpty(primaryHomeServer))
      {
        throw new DirectoryComException(Strings.ErrorFailedToGetLyncPoolFqdn, AdsPropertyNotFound);
      }

      // Each pass binds the current DN, checks its class and then moves to the parent. The walk
      // stops before a single-RDN DN, so a home-server DN with three RDNs is tried at three RDNs
      // and then at two.
      DN poolDn = new DN(primaryHomeServer);

      while (poolDn.Rdns.Count > 1)
      {
        var poolNativeObject = AdmObjectBinder.BindToObject(new AdsPath("Adaxes", null, poolDn.ToString()), user.ObjectInfo.ClientContext, false, null);

        if (string.Compare(((IADs)poolNativeObject).Class, "msRTCSIP-Pool", StringComparison.OrdinalIgnoreCase) == 0)
        {
          return (string)((IADs)poolNativeObject).Get("dnsHostName");
        }

        poolDn = poolDn.Parent;
      }

      // Reached when no ancestor with two or more RDNs has the pool class.
      throw new DirectoryComException(Strings.ErrorFailedToGetLyncPoolFqdn, AdsPropertyNotFound);
    }

    /// <summary>
    /// Adds Services, RTC Service and Pools in turn below the configuration naming context read
    /// from the domain's on-premises RootDSE.
    /// </summary>
    private static AdsPath GetLyncConfigurationContainerPath(string domainName)
    {
      var info = ServerInfoFactory.GetOnPremiseServerInfo(domainName);
      DN configNC = new(info.RootDse.ConfigurationNamingContext);
      configNC.AddLeaf("CN=Services");
      configNC.AddLeaf("CN=RTC Service");
      configNC.AddLeaf("CN=Pools");
      return new(domainName, configNC.ToString());
    }

    /// <summary>
    /// Adds System, Microsoft, RTC Service and Pools in turn below the default naming context of
    /// the same RootDSE.
    /// </summary>
    private static AdsPath GetLyncSystemConfigurationContainerPath(string domainName)
    {
      var info = ServerInfoFactory.GetOnPremiseServerInfo(domainName);
      DN rootNC = new(info.RootDse.DefaultNamingContext);
      rootNC.AddLeaf("CN=System");
      rootNC.AddLeaf("CN=Microsoft");
      rootNC.AddLeaf("CN=RTC Service");
      rootNC.AddLeaf("CN=Pools");
      return new(domainName, rootNC.ToString());
    }

    /// <summary>
    /// Runs one search below basePath with the given criteria and loaded properties, using obj's
    /// client context and pipelining. It returns null instead of an empty array when the base is
    /// missing.
    /// </summary>
    private static AdmSearchResult[] Search(IAdmObject obj, AdsPath basePath, Criteria criteria, string[] propertiesToLoad)
    {
      ExceptionHelper.ThrowIfNull(obj, nameof(obj));

      var searcher = DirectorySearcherBuilder.Default(
        obj.ObjectInfo.ClientContext,
        obj.Pipelined,
        basePath)
        .AddPropertiesToLoad(propertiesToLoad)
        .Criteria(criteria)
        .Build();

      using (var iterator = searcher.ExecuteSearch())
      {
        try
        {
          return iterator.FetchAll();
        }
        catch (COMException exc)
        {
          // A missing base container becomes null, so the caller can go on to the other location.
          // Every other COM error is rethrown unchanged.
          if (exc.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
          {
            return null;
          }
          throw;
        }
      }
    }
  }
}
