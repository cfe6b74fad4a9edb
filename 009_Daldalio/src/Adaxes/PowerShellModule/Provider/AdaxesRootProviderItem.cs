/*
 * Serves as the top of the provider hierarchy. It holds no data of its own and turns down every
 * change, property and security operation with NotSupportedException. Its children are the
 * services that AdmServiceFinder finds in the domain named by
 * ADInfrastructureHelper.GetComputerDomainName, each wrapped as an AdaxesServiceProviderItem that
 * carries this item's credential and the caller's requested properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Management.Automation;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
  internal class AdaxesRootProviderItem : ProviderItem
  {
    public AdaxesRootProviderItem(IPowerShellProvider provider, NetworkCredential credential)
      : base(provider, credential)
    {
    }

    /// <summary>
    /// The root cannot be removed, and each override from here down to SetSecurityDescriptor throws
    /// the same NotSupportedException.
    /// </summary>
    public override void Remove(bool recurse)
    {
      throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
    }

    public override void Rename(string newName)
    {
      throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
    }

    public override void CreateChildItem(string name, string itemType, Hashtable properties)
    {
      throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
    }

    public override void Move(ProviderPath destinationPath)
    {
      throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
    }

    public override void GetProperty(Collection<string> propertiesToFetch)
    {
      throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
    }

    public override void SetProperty(PSObject propertyValue, Hashtable addPropertyValue,
      Hashtable removePropertyValue, Hashtable replacePropertyValue)
    {
      throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
    }

    public override void ClearProperty(Collection<string> propertiesToClear)
    {
      throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
    }

    public override void GetSecurityDescriptor(System.Security.AccessControl.AccessControlSections includeSections)
    {
      throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
    }

    public override void SetSecurityDescriptor(System.Security.AccessControl.ObjectSecurity securityDescriptor)
    {
      throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
    }

    /// <summary>
    /// Returns one static path whose three parts are all null, and every root instance shares it.
    /// </summary>
    protected override ProviderPath Path
    {
      get
      {
        return path;
      }
    }

    /// <summary>
    /// An empty PSObject is written for the root, since it has no properties to show.
    /// </summary>
    protected override object GetItemObject()
    {
      return new PSObject();
    }

    protected override IEnumerable<ProviderItem> GetChildItemsImpl(bool recurse, string filter,
      Collection<string> include, Collection<string> exclude, GetChildrenParameters parameters)
    {
      // Only immediate children are listed, so a recursive request fails before any service lookup
      // is made.
      if (recurse)
        throw new NotSupportedException(Strings.ErrorCanReturnImmediateChildren);
      // The domain name comes from the helper called with null, and discovery in that domain uses
      // this item's credential.
      string domain = ADInfrastructureHelper.GetComputerDomainName(null);
      IList<IAdmService> services = AdmServiceFinder.Instance.FindServices(domain, Credential);
      // The capacity is the service count, which is the upper bound when every service passes the
      // filter.
      List<ProviderItem> items = new List<ProviderItem>(services.Count);
      WildcardPattern pattern = null;
      // A null or empty filter leaves pattern null, so every service is kept; otherwise matching
      // ignores case, e.g. "srv*" keeps a host named "SRV01".
      if (!string.IsNullOrEmpty(filter))
        pattern = new WildcardPattern(filter, WildcardOptions.IgnoreCase);
      ICollection<string> properties = null;
      // Without dynamic parameters the children get a null property list, and then
      // AdaxesServiceProviderItem fills only the host name.
      if (parameters != null)
        properties = parameters.Properties;
      foreach (var service in services)
        if (pattern == null || pattern.IsMatch(service.DnsHostName))
        {
          AdaxesServiceProviderItem item = new AdaxesServiceProviderItem(service, properties, Provider, Credential);
          items.Add(item);
        }
      // The list is built eagerly, so all discovery finishes before any child is returned.
      return items;
    }

    private static readonly ProviderPath path = new ProviderPath(null, null, null);
  }
}
