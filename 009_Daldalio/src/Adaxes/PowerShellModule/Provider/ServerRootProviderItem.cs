using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Security.AccessControl;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    /// <summary>
    /// Represents Active Directory server root provider item.
    /// </summary>
    internal class ServerRootProviderItem : DirectorySearchAwareProviderItem
    {
        private readonly string server;
        private readonly ADRootDse rootDse;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerRootProviderItem"/> class using
        /// specified server, RootDSE object, Adaxes service, provider, and credentials.
        /// </summary>
        /// <param name="server">The server name.</param>
        /// <param name="rootDse">The RootDSE object.</param>
        /// <param name="adaxesService">The Adaxes service.</param>
        /// <param name="provider">The provider.</param>
        /// <param name="credential">The credentials.</param>
        /// <exception href="ArgumentNullException">
        /// The <paramref name="server"/> or
        /// the <paramref name="rootDse"/> is <c>null</c>.
        /// </exception>
        /// <exception href="ArgumentNullException">
        /// The <paramref name="server"/> is an empty string.
        /// </exception>
        public ServerRootProviderItem(
            string server, ADRootDse rootDse, IAdmService adaxesService,
            IPowerShellProvider provider, NetworkCredential credential)
            : base(adaxesService, provider, credential)
        {
            // A null or empty server is rejected here, because Path and every search use this
            // name.
            ExceptionHelper.ThrowIfNullOrEmpty(server, "server");
            if (rootDse == null)
            {
                throw new ArgumentNullException("rootDse");
            }

            this.server = server;
            this.rootDse = rootDse;
        }

        /// <summary>
        /// Removes the provider item.
        /// </summary>
        /// <param name="recurse">
        /// <c>true</c> if the item must be removed recursively; otherwise, <c>false</c>.
        /// </param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void Remove(bool recurse)
        {
            // The server root is a virtual container over naming contexts, and every change
            // operation on it throws.
            throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
        }

        /// <summary>
        /// Renames the provider item.
        /// </summary>
        /// <param name="newName">The new name of the item.</param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void Rename(string newName)
        {
            throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
        }

        /// <summary>
        /// Creates the child item with the specified properties in Adaxes.
        /// </summary>
        /// <param name="name">The item name.</param>
        /// <param name="itemType">The item type.</param>
        /// <param name="properties">The properties of the item to create.</param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void CreateChildItem(string name, string itemType, Hashtable properties)
        {
            throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
        }

        /// <summary>
        /// Moves the provider item to the specified destination.
        /// </summary>
        /// <param name="destinationPath">The destination path to move the item to.</param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void Move(ProviderPath destinationPath)
        {
            throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
        }

        /// <summary>
        /// Gets the properties of the provider item.
        /// </summary>
        /// <param name="propertiesToFetch">The properties to fetch.</param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void GetProperty(Collection<string> propertiesToFetch)
        {
            throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
        }

        /// <summary>
        /// Sets the properties of the provider item.
        /// </summary>
        /// <param name="propertyValue">The property values to set.</param>
        /// <param name="addPropertyValue">The property values to add.</param>
        /// <param name="removePropertyValue">The property values to remove.</param>
        /// <param name="replacePropertyValue">The property values to replace.</param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void SetProperty(
            System.Management.Automation.PSObject propertyValue,
            Hashtable addPropertyValue, Hashtable removePropertyValue,
            Hashtable replacePropertyValue)
        {
            throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
        }

        /// <summary>
        /// Clears the specified properties of the provider item.
        /// </summary>
        /// <param name="propertiesToClear">The properties to clear the values of.</param>
        /// <exception cref="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void ClearProperty(Collection<string> propertiesToClear)
        {
            throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
        }

        /// <summary>
        /// Gets the security descriptor of the provider item.
        /// </summary>
        /// <param name="includeSections">The sections of the security descriptor to obtain.</param>
        /// <exception href="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void GetSecurityDescriptor(AccessControlSections includeSections)
        {
            throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
        }

        /// <summary>
        /// Sets the security descriptor of the provider item.
        /// </summary>
        /// <param name="securityDescriptor">The security descriptor to set.</param>
        /// <exception href="NotSupportedException">
        /// This method is not supported.
        /// </exception>
        public override void SetSecurityDescriptor(ObjectSecurity securityDescriptor)
        {
            throw new NotSupportedException(Strings.ErrorOperationNotSupportedForItem);
        }

        /// <summary>
        /// Gets the current item provider path.
        /// </summary>
        /// <value>
        /// The current item provider path.
        /// </value>
        protected override ProviderPath Path
        {
            get
            {
                // Without a service the item is under the AD root; with one, the service host name
                // becomes the service segment.
                if (AdaxesService == null)
                {
                    return new ProviderPath(server, null);
                }
                return new ProviderPath(AdaxesService.DnsHostName, server, null);
            }
        }

        /// <summary>
        /// Gets the underlying object of the item.
        /// </summary>
        /// <returns>
        /// The underlying object.
        /// </returns>
        protected override object GetItemObject()
        {
            return this.rootDse;
        }

        /// <summary>
        /// Gets the specified child items.
        /// </summary>
        /// <param name="recurse"><c>true</c> to get the specified item recursively; <c>false</c> otherwise.</param>
        /// <param name="filter">String filter in ADSI style.</param>
        /// <param name="include">Specifies attributes to include in the search. Other attributes are ignored.</param>
        /// <param name="exclude">Specifies attributes not to include in the search. Other attributes are included.</param>
        /// <param name="parameters">Additional parameters for the search.</param>
        /// <returns>
        /// The enumerable object containing the found items.
        /// </returns>
        protected override IEnumerable<ProviderItem> GetChildItemsImpl(
            bool recurse, string filter, Collection<string> include, Collection<string> exclude,
            GetChildrenParameters parameters)
        {
            Criteria criteria = BuildCriteria(filter, include, exclude);

            object[] namingContexts;
            using (AdsObjectAdapter adsObject = OpenAdsObject(server, "RootDSE"))
            {
                // The property cache is filled explicitly before GetEx, so the value is read fresh
                // from the server.
                adsObject.GetInfoEx(new object[] { "namingContexts" }, 0);
                try
                {
                    namingContexts = (object[])adsObject.GetEx("namingContexts");
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // A server whose RootDSE has no namingContexts attribute lists no children;
                    // any other COM error is rethrown.
                    if (e.ErrorCode == Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                    {
                        return Array.Empty<ProviderItem>();
                    }
                    throw;
                }
            }

            List<IEnumerable<ProviderItem>> itemsCollection = new List<IEnumerable<ProviderItem>>();
            foreach (string namingContext in namingContexts)
            {
                IEnumerable<ProviderItem> items = ExecuteSearch(
                    server, namingContext, criteria,
                    (recurse ? ADSearchScope.Subtree : ADSearchScope.Base), false, parameters);
                itemsCollection.Add(items);
            }

            // The per-context searches are chained and read in the order the RootDSE listed the
            // contexts.
            return new CompositeEnumerable<ProviderItem>(itemsCollection.ToArray());
        }
    }
}
