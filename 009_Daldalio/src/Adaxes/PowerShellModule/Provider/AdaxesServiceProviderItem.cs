/*
 * Represents one discovered service as a provider item one level below the root. Like the root, it
 * turns down changes, property calls and security calls. It describes itself as an
 * AdaxesServiceInfo that holds only the fields named in the properties passed down from the root's
 * listing, and it lists its managed domains as ServerRootProviderItem children. With recursion it
 * also runs a subtree search against the service's backend through the inherited ExecuteSearch,
 * and it returns those results after the domain items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Management.Automation;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
  internal class AdaxesServiceProviderItem : DirectorySearchAwareProviderItem
  {
    /// <summary>
    /// requiredProperties may be null; it is kept as given and read only by GetItemObject.
    /// </summary>
    public AdaxesServiceProviderItem(IAdmService adaxesService, ICollection<string> requiredProperties,
      IPowerShellProvider provider, NetworkCredential credential)
      : base(adaxesService, provider, credential)
    {
      this.requiredProperties = requiredProperties;
    }

    /// <summary>
    /// As at the root, each override from here down to SetSecurityDescriptor throws
    /// NotSupportedException.
    /// </summary>
    public override void Remove(bool recurse)
    {
      throw new NotSupportedException(Resources.Strings.ErrorOperationNotSupportedForItem);
    }

    public override void Rename(string newName)
    {
      throw new NotSupportedException(Resources.Strings.ErrorOperationNotSupportedForItem);
    }

    public override void CreateChildItem(string name, string itemType, Hashtable properties)
    {
      throw new NotSupportedException(Resources.Strings.ErrorOperationNotSupportedForItem);
    }

    public override void Move(ProviderPath destinationPath)
    {
      throw new NotSupportedException(Resources.Strings.ErrorOperationNotSupportedForItem);
    }

    public override void GetProperty(Collection<string> propertiesToFetch)
    {
      throw new NotSupportedException(Resources.Strings.ErrorOperationNotSupportedForItem);
    }

    public override void SetProperty(PSObject propertyValue, Hashtable addPropertyValue,
      Hashtable removePropertyValue, Hashtable replacePropertyValue)
    {
      throw new NotSupportedException(Resources.Strings.ErrorOperationNotSupportedForItem);
    }

    public override void ClearProperty(Collection<string> propertiesToClear)
    {
      throw new NotSupportedException(Resources.Strings.ErrorOperationNotSupportedForItem);
    }

    public override void GetSecurityDescriptor(System.Security.AccessControl.AccessControlSections includeSections)
    {
      throw new NotSupportedException(Resources.Strings.ErrorOperationNotSupportedForItem);
    }

    public override void SetSecurityDescriptor(System.Security.AccessControl.ObjectSecurity securityDescriptor)
    {
      throw new NotSupportedException(Resources.Strings.ErrorOperationNotSupportedForItem);
    }

    /// <summary>
    /// The path carries only the service host name in its first part, which places each service one
    /// level below the root's all-null path.
    /// </summary>
    protected override ProviderPath Path
    {
      get
      {
        return new ProviderPath(AdaxesService.DnsHostName, null, null);
      }
    }

    /// <summary>
    /// Each optional field stays null unless its name appears in requiredProperties. Names are
    /// compared ordinally, ignoring case, and unknown names are skipped. For example, requesting
    /// "status" and "foo" gives a converted Status, but ConfigurationSetId, SiteName and Version
    /// stay null.
    /// </summary>
    protected override object GetItemObject()
    {
      Guid? configurationSetId = null;
      string dnsHostName = null;
      string siteName = null;
      AdaxesServiceStatus? adaxesServiceStatus = null;
      string version = null;
      if (requiredProperties != null)
        foreach (string requiredProperty in requiredProperties)
        {
          if (StringComparer.OrdinalIgnoreCase.Equals(configurationSetIdPropertyName, requiredProperty))
            configurationSetId = new Guid(AdaxesService.ConfigurationSetId);
          else if (StringComparer.OrdinalIgnoreCase.Equals(dnsHostNamePropertyName, requiredProperty))
            dnsHostName = AdaxesService.DnsHostName;
          else if (StringComparer.OrdinalIgnoreCase.Equals(siteNamePropertyName, requiredProperty))
            siteName = AdaxesService.SiteName;
          else if (StringComparer.OrdinalIgnoreCase.Equals(statusPropertyName, requiredProperty))
            adaxesServiceStatus = ConvertToAdaxesServiceStatus(AdaxesService.Status);
          else if (StringComparer.OrdinalIgnoreCase.Equals(versionPropertyName, requiredProperty))
            version = AdaxesService.Version;
        }
      // The host name is always filled, requested or not.
      if (dnsHostName == null)
        dnsHostName = AdaxesService.DnsHostName;
      AdaxesServiceInfo adaxesServiceInfo = new AdaxesServiceInfo(dnsHostName, configurationSetId, siteName,
        adaxesServiceStatus, version);
      return adaxesServiceInfo;
    }

    /// <summary>
    /// Builds the immediate children first, one per managed domain whose name matches the filter.
    /// It returns them alone, or, when recurse is set, followed by the backend search results.
    /// </summary>
    protected override IEnumerable<ProviderItem> GetChildItemsImpl(bool recurse, string filter,
      Collection<string> include, Collection<string> exclude, GetChildrenParameters parameters)
    {
      IADsCollection rawManagedDomains = AdaxesService.GetManagedDomains();
      List<ProviderItem> items = new List<ProviderItem>();
      WildcardPattern pattern = null;
      if (!string.IsNullOrEmpty(filter))
        pattern = new WildcardPattern(filter, WildcardOptions.IgnoreCase);
      foreach (IAdmManagedDomainInfo rawManagedDomain in rawManagedDomains)
      {
        if (pattern == null || pattern.IsMatch(rawManagedDomain.Name))
        {
          // RootDSE attributes are fetched only when a domain is operating and some properties
          // were requested. Otherwise the managed domain is built with a null root DSE and no
          // connection is opened for it.
          ADRootDse rootDse = null;
          if (rawManagedDomain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING
              && parameters != null && parameters.Properties != null && parameters.Properties.Length != 0)
            rootDse = CreateConnection(rawManagedDomain.Name).FetchRootDse(parameters.Properties);
          Directory.ADManagedDomain managedDomain = new Directory.ADManagedDomain(rawManagedDomain, rootDse);
          // Each child is named after its domain and shares this service, provider and credential.
          ServerRootProviderItem item = new ServerRootProviderItem(rawManagedDomain.Name, managedDomain,
            AdaxesService, Provider, Credential);
          items.Add(item);
        }
      }
      if (!recurse)
        return items;
      // The backend address is host and port joined by a colon, e.g. host "dc1" with port 389
      // gives "dc1:389".
      string backend = AdaxesService.Backend.DnsHostName + ":" + AdaxesService.Backend.PortNumber;
      // Filter, include and exclude become search criteria for a subtree search that starts at
      // "RootDSE".
      Criteria criteria = BuildCriteria(filter, include, exclude);
      IEnumerable<ProviderItem> childItemsFromBackend = ExecuteSearch(backend, "RootDSE",
        criteria, ADSearchScope.Subtree, true, parameters);
      // With no matching domains the search results are returned directly. Otherwise a
      // CompositeEnumerable yields the domain items first and then the search results.
      if (items.Count == 0)
        return childItemsFromBackend;
      return new CompositeEnumerable<ProviderItem>(new IEnumerable<ProviderItem>[] { items, childItemsFromBackend });
    }

    /// <summary>
    /// Hides the inherited member with a public property that returns the same base value typed as
    /// IAdmService.
    /// </summary>
    public new IAdmService AdaxesService
    {
      get
      {
        return base.AdaxesService;
      }
    }

    /// <summary>
    /// Maps each of the six known service states one to one; any other value throws
    /// ArgumentOutOfRangeException, which GetItemObject lets propagate.
    /// </summary>
    private static AdaxesServiceStatus ConvertToAdaxesServiceStatus(ADM_SERVICE_STATUS_ENUM status)
    {
      switch (status)
      {
        case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE:
          return AdaxesServiceStatus.Unavailable;
        case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_INITIALIZING:
          return AdaxesServiceStatus.Initializing;
        case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_AVAILABLE:
          return AdaxesServiceStatus.Available;
        case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN:
          return AdaxesServiceStatus.ShuttingDown;
        case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_REPLICATING:
          return AdaxesServiceStatus.Replicating;
        case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_WAITINGAUTH:
          return AdaxesServiceStatus.WaitingAuthorization;
      }
      throw new ArgumentOutOfRangeException("status");
    }

    /// <summary>
    /// This is null when the root listing had no dynamic parameters, and then only DnsHostName is
    /// filled.
    /// </summary>
    private readonly ICollection<string> requiredProperties;
    /// <summary>
    /// These names are matched without regard to case against requiredProperties in GetItemObject.
    /// </summary>
    private const string configurationSetIdPropertyName = "ConfigurationSetId";
    private const string dnsHostNamePropertyName = "DnsHostName";
    private const string siteNamePropertyName = "SiteName";
    private const string statusPropertyName = "Status";
    private const string versionPropertyName = "Version";
  }
}
