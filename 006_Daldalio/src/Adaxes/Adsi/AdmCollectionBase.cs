using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Encapsulates a collection of Adaxes objects stored in an attribute (or attributes - for a multi-valued attribute) of a directory object.
    /// </summary>
    public abstract class AdmCollectionBase : AdmMarshalByRefObject, IAdmCollection
    {
        #region Fields

        // NOTE: WebServices.AdmCollection must not have its own copy of the settings.
        // WebServices.AdmCollection.Settings must refer to the settings of the encapsulating ADSI AdmCollectionBase.
        // Otherwise, everything breaks because of settings.HolderId being different in two collections referring to the same underlying attribute.
        private readonly AdmCollectionSettings settings;
        // NOTE: Intentionally not setting cachedItemDNs to new List<string>() in order not to calculate it on demand.
        // This is required in order to ensure clean object graph construction.
        // If we cache an empty collection instead, the object graph construction will be broken:
        // UserCollection first creates an array of members (which among them will be the group) and only then checks that it has not already started a construction of the group itself.
        // As a result, the group will see the user as its member, and from there on the construction will go rolling, since the array from the group will not be empty and consequently get cached:
        // * The user magically gets some random groups he is not a member of as owned and nested groups.
        private System.Collections.Generic.IList<string> cachedItemDNs;

        #endregion

        /// <summary>
        /// Applies the given items to the parent's item attribute. The argument is untyped, so each
        /// subclass decides which shapes it accepts.
        /// </summary>
        public abstract void UpdateItems(object itemsToUpdate);

        /// <summary>
        /// Builds the new item for Create. Create stamps the holder id on the result afterwards, so
        /// implementations need not set it.
        /// </summary>
        protected abstract IAdmTop CreateCore();

        protected abstract IAdmTop CreateExCore(string objectClassArg);

        /// <summary>
        /// Subscribes to the parent's RefreshProperties event for the lifetime of the parent
        /// object. This way, a refresh of the item attribute drops the cached DN list.
        /// </summary>
        protected AdmCollectionBase(AdmCollectionSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            
            this.settings = settings;

            // This handler keeps the collection reachable from the parent object as long as the
            // parent lives.
            this.settings.ParentObject.RefreshProperties += this.ParentObject_RefreshProperties;
        }

        #region IAdmCollection Members

        /// <summary>
        /// Gets the number of Adaxes objects in the collection.
        /// </summary>
        /// <value>The item count.</value>
        public int Count
        {
            get
            {
                // Reading Count may run a directory search, because the DN list is fetched lazily
                // on first access and again after every ClearCache.
                return this.CachedItemDNs.Count;
            }
        }

        /// <summary>
        /// Adds the specified Adaxes object into the collection.
        /// </summary>
        /// <param name="obj">The Adaxes object of interest.</param>
        public virtual void Add(IAdmTop obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            ((IADs)this.Settings.ParentObject).PutEx(
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                this.Settings.ItemPropertyName,
                ((IADs)obj).GetEx("distinguishedName"));

            ((IAdmTop)this.Settings.ParentObject).SetInfoEx(new string[] { this.Settings.ItemPropertyName });
            // The cache is dropped only after SetInfoEx succeeds. If the write throws, the cached
            // DN list stays as it was before the call.
            this.ClearCache();
        }

        /// <summary>
        /// Removes all Adaxes objects from the collection.
        /// </summary>
        public virtual void Clear()
        {
            ((IADs)this.Settings.ParentObject).PutEx(
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                this.Settings.ItemPropertyName,
                null);

            ((IAdmTop)this.Settings.ParentObject).SetInfoEx(new string[] { this.Settings.ItemPropertyName });
            // Clearing the attribute and committing it leaves the collection empty. The next
            // access runs a fresh search rather than caching an empty list here.
            this.ClearCache();
        }

        /// <summary>
        /// Clears the cached list of items.
        /// </summary>
        public void ClearCache()
        {
            // Resetting to null, rather than to an empty list, makes the next CachedItemDNs access
            // search the directory again. An empty list would be treated as valid cached data.
            this.cachedItemDNs = null;
        }

        /// <summary>
        /// Creates a new Adaxes object in the collection.
        /// </summary>
        /// <returns>The new Adaxes object.</returns>
        public IAdmTop Create()
        {
            IAdmTop obj = this.CreateCore();
            // Items created through the collection inherit its holder id, which ties the lifetime
            // of the wrapped COM objects to the holder.
            this.SetHolderId(obj);

            return obj;            
        }

        /// <summary>
        /// Creates a new Adaxes object in the collection.
        /// </summary>
        /// <param name="objectClassArg">The desired object class.</param>
        /// <returns>The new Adaxes object.</returns>
        public IAdmTop CreateEx(string objectClassArg)
        {
            IAdmTop obj = this.CreateExCore(objectClassArg);
            this.SetHolderId(obj);

            return obj;
        }

        /// <summary>
        /// Obtain an object from the collection referred by the specified <paramref name="index"/>.
        /// </summary>
        /// <param name="index">The index of the required object in the collection.</param>
        /// <returns>A reference to the interface IAdmTop of the object with the specified <paramref name="index"/>.</returns>
        public IAdmTop GetObject(int index)
        {
            // Bounds are checked against the cached DN list, so an index stays valid only until
            // the cache is cleared. For example, with 3 items, indexes 0 to 2 are valid and 3 is
            // rejected.
            if (index < 0 || index >= this.CachedItemDNs.Count)
            {
                // E_ADS_BAD_PARAMETER
                throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();
            }

            // Binding goes by DN through the parent's namespace and server, not through an
            // enumerator search.
            IAdmTop result = BindToObject(this.CachedItemDNs[index]);
            this.SetHolderId(result);

            return result;
        }

        /// <summary>
        /// Removes the specified Adaxes object from the collection.
        /// If the collection does not contain the specified object, nothing happens.
        /// If the specified object cannot be removed, exception is thrown.
        /// </summary>
        /// <param name="obj">The Adaxes object to remove from the collection.</param>
        public virtual void Remove(IAdmTop obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            ((IADs)this.Settings.ParentObject).PutEx(
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                this.Settings.ItemPropertyName,
                new object[] { ((IADs)obj).Get("distinguishedName") });

            ((IAdmTop)this.Settings.ParentObject).SetInfoEx(new string[] { this.Settings.ItemPropertyName });
            this.ClearCache();
        }

        #endregion

        #region IEnumerable<MMC.IAdmTop> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<IAdmTop> GetEnumerator()
        {
            SearchResultEnumerator enumerator = this.GetEnumeratorCore();

            // A custom binder that a subclass has already set in GetEnumeratorCore is kept as is.
            // The default binder is installed only when none exists, so it can stamp the holder id
            // on each result.
            if (enumerator.CustomBinderDelegate == null)
            {
                enumerator.CustomBinderDelegate = (searchResult, clientContext, pipelined) =>
                {
                    IAdmTop result = AdmObjectBinder.BindToObject(searchResult, clientContext, pipelined);
                    this.SetHolderId(result);

                    return result;
                };
            }

            return enumerator;
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region Public Internals

        /// <summary>
        /// Gets settings determining collection behavior.
        /// </summary>
        /// <value>The collection settings.</value>
        protected AdmCollectionSettings Settings
        {
            get { return this.settings; }
        }

        /// <summary>
        /// Gets a list of DNs of the items in this collection.
        /// </summary>
        /// <value>The list of item DNs.</value>
        protected System.Collections.Generic.IList<string> CachedItemDNs
        {
            get
            {
                // A null field means the list has not been fetched yet, so the search runs only on
                // first access and after ClearCache. An empty result from FetchMemberDNs is cached
                // like any other result.
                return cachedItemDNs ?? (cachedItemDNs = FetchMemberDNs());
            }
        }

        #endregion

        #region Public Statics

        /// <summary>
        /// Create an AdmCollection from the specified settings.
        /// </summary>
        /// <param name="settings">The collection settings.</param>
        /// <returns>The new collection.</returns>
        public static AdmCollectionBase Create(AdmCollectionSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // The checks run in a fixed order. Unmanaged wins over Sorted, so a settings object
            // with Sorted true but CanManageItems false still yields an unmanaged collection.
            if (!settings.CanManageItems)
            {
                return new AdmUnmanagedItemCollection(settings);
            }

            if (settings.Sorted)
            {
                return new AdmSortedItemCollection(settings);
            }

            return new AdmManageItemCollection(settings);
        }

        #endregion

        #region Private Methods

        protected virtual SearchResultEnumerator GetEnumeratorCore()
        {
            DirectorySearcher searcher = this.CreateSearcher(
                Settings.ParentObject.ObjectInfo.ClientContext,
                Settings.ParentObject.Pipelined);

            // Only objectClass and objectGuid are loaded, which is enough for the binder to build
            // each item from the search result without a separate bind.
            searcher.SearchParameters.PropertiesToLoad.AddRange(new string[] { "objectClass", "objectGuid" });

            return new SearchResultEnumerator(
                searcher,
                Settings.ParentObject.ObjectInfo.ClientContext,
                Settings.ParentObject.Pipelined);
        }

        protected virtual System.Collections.Generic.IList<string> FetchMemberDNs()
        {
            DirectorySearcher searcher = this.CreateSearcher(
                Settings.ParentObject.ObjectInfo.ClientContext,
                Settings.ParentObject.Pipelined);

            searcher.SearchParameters.PropertiesToLoad.Add("distinguishedName");

            List<string> result = new List<string>();

            foreach (AdmSearchResult searchResult in searcher)
            {
                // Results that lack a distinguishedName value are skipped, so Count can be smaller
                // than the number of raw values in the attribute.
                if (searchResult.Properties.Contains("distinguishedName"))
                {
                    result.Add((string)searchResult.Properties["distinguishedName"].Values[0]);
                }
            }

            return result;
        }

        protected IAdmObject BindToObject(string dn)
        {
            // Using the object's namespace instead of Settings.ItemObjectClass to support multi-domain members - like groups containing users and contacts from different namespaces.
            return AdmObjectBinder.BindToObject(
                new AdsPath(Settings.ParentObject.ObjectInfo.Path.Namespace, Settings.ParentObject.ObjectInfo.Path.Server, dn),
                Settings.ParentObject.ObjectInfo.ClientContext,
                Settings.ParentObject.Pipelined);
        }

        protected DirectorySearcher CreateSearcher(ClientContext clientContext, bool pipelined)
        {
            // The search is scoped to the item attribute of the parent's path. The DN recover uses
            // the parent object to handle DNs that cannot be resolved directly.
            return DirectorySearcherBuilder
                .Default(clientContext, pipelined, Settings.ParentObject.ObjectInfo.Path)
                .AttributeScope(Settings.ItemPropertyName)
                .DNRecover(new AdmObjectDNRecover(Settings.ParentObject))
                .Build();
        }

        private void ParentObject_RefreshProperties(object sender, RefreshPropertiesEventArgs e)
        {
            // The cache is dropped only when the refresh covers the item attribute. Refreshes of
            // unrelated properties keep the DN list.
            if (e.AllUserPropertiesAreRequested || e.ExplicitlyRequestedProperties.Contains(this.Settings.ItemPropertyName))
            {
                this.ClearCache();
            }
        }

        private void SetHolderId(IAdmTop obj)
        {
            // A null or empty holder id leaves objects untouched. Objects that do not implement
            // IHolderInfo are also skipped silently.
            if (!String.IsNullOrEmpty(this.settings.HolderId))
            {
                IHolderInfo item = obj as IHolderInfo;
                if (item != null)
                {
                    item.HolderId = this.settings.HolderId;
                }
            }
        }
        #endregion
    }
}
