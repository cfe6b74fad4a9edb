/*
 * Defines what a navigation provider can do to a single directory item, from listing and moving it
 * to reading and changing its properties and security descriptor. Apart from IsContainer and
 * HasChildItems, the members return nothing, so fetched items, names and properties must be
 * emitted as output rather than returned.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Security.AccessControl;
using System.Security.Principal;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Provider;

/// <summary>
/// Defines an interface to be implemented by provider items.
/// </summary>
interface IProviderItem
{
    /// <summary>
    /// Gets a value indicating whether this item represents a container.
    /// </summary>
    bool IsContainer { get; }

    bool HasChildItems();
    void Remove(bool recurse);
    void Rename(string newName);
    void CreateChildItem(string name, string itemType, Hashtable properties);
    /// <summary>
    /// returnContainers decides whether containers are returned only when they match the filter or
    /// always, which PowerShell needs in order to recurse into containers that do not match.
    /// </summary>
    void GetChildNames(ReturnContainers returnContainers, string filter, Collection<string> include,
        Collection<string> exclude, GetChildrenParameters parameters);
    void GetChildItems(bool recurse, string filter, Collection<string> include, Collection<string> exclude,
        GetChildrenParameters parameters);
    void Move(ProviderPath destinationPath);
    void GetProperty(Collection<string> propertiesToFetch);
    void SetProperty(PSObject propertyValue, Hashtable addPropertyValue, Hashtable removePropertyValue,
        Hashtable replacePropertyValue);
    void ClearProperty(Collection<string> propertiesToClear);
    void GetSecurityDescriptor(AccessControlSections includeSections);
    void SetSecurityDescriptor(ObjectSecurity securityDescriptor);
    void WriteItemObject(bool addTypeSuffix);
}
