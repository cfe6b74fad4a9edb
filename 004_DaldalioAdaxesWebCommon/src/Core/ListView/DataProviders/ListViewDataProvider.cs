/*
 * Serves list-view data from a list-items wrapper that a subclass assigns: paging item IDs,
 * fetching items, column values and item types, resetting or removing values, and exporting to a
 * report document. When paging is cancelled, or fails after some items exist, GetNextIDs adds one
 * synthetic message item per failure kind and records its ID in a locked holder. Later
 * column-value requests return empty values for those IDs. GetItemTypes enriches type info for
 * small selections: per-object-type builders read one batch of column values and OR flags into
 * each type's AdditionalData. Subclasses must set ListItems before any member that reads it, and
 * must supply column conversion and export document creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Core.ListView.Export;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Reports.Documents;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    public abstract class ListViewDataProvider :
        IListViewDataProvider, IDisposable
    {
        /// <summary>
        /// Tracks the IDs of the synthetic cancel-notice and error items added during paging; it
        /// lives as long as the provider and is shared by paging and value requests.
        /// </summary>
        private readonly ListViewExtraItems extraItems;

        // Constant for Get Items Types Limit
        private const int LoadAdditionalDataCountLimit = 20;

        /// <summary>
        /// Display type given to the synthetic cancel-notice item; the next constant is given to
        /// the synthetic error item.
        /// </summary>
        private const string infoMessageDisplayType = "adm-messageTypeInfo";
        private const string errorMessageDisplayType = "adm-messageTypeError";

        #region Construction, destruction & disposing

        /// <summary>
        /// The constructor does not set this; subclasses assign it through ListItems, and until
        /// then the ListItems getter throws.
        /// </summary>
        private IAdmListItemsWrapper listItems;
        private readonly IAdmObjectProvider admObjectProvider;
        private readonly IResourceProvider resourceProvider;
        private readonly IManagedDomainsUtils managedDomainsUtils;
        private readonly IAdsiConvert adsiConvert;

        protected ListViewDataProvider(
            IAdmObjectProvider admObjectProvider,
            IResourceProvider resourceProvider,
            IManagedDomainsUtils managedDomainsUtils,
            IAdsiConvert adsiConvert)
        {
            // Each dependency is checked eagerly, so a missing one fails at construction rather
            // than later during paging or type enrichment.
            if (admObjectProvider == null)
            {
                throw new ArgumentNullException("admObjectProvider");
            }

            if (resourceProvider == null)
            {
                throw new ArgumentNullException("resourceProvider");
            }

            if (managedDomainsUtils == null)
            {
                throw new ArgumentNullException("managedDomainsUtils");
            }

            if (adsiConvert == null)
            {
                throw new ArgumentNullException("adsiConvert");
            }

            this.admObjectProvider = admObjectProvider;
            this.resourceProvider = resourceProvider;
            this.managedDomainsUtils = managedDomainsUtils;
            this.adsiConvert = adsiConvert;

            this.extraItems = new ListViewExtraItems();
        }

        /// <summary>
        /// Delegates to Dispose(true), which only aborts any list generation on an assigned
        /// wrapper.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        public int Count
        {
            get
            {
                return this.ListItems.GetCount( /*mostRecent*/false);
            }
        }

        /// <summary>
        /// Returns the next page of IDs. After a cancel, or a failure with items already collected,
        /// it adds a message item at most once per kind and asks for the page again, so the caller
        /// can receive that item.
        /// </summary>
        public virtual int[] GetNextIDs(int pageSize)
        {
            try
            {
                return this.ListItems.GetNextIDs(pageSize);
            }
            catch (Daldalio.Adaxes.Adsi.ListItems.ListItemsGenerationAbortedException)
            {
                // user cancells operation, but some data already has been collected
                // so we should return them with this info
                if (extraItems.GenerationAbortedItemId != null)
                {
                    // So we've already aborted this operation and added the item.
                    return null;
                }

                // Declared outside the inner try so that, if the retry fails after the item was
                // added, the item's ID alone can still be returned.
                int? newItemId = null;
                try
                {
                    newItemId = AddGenerationAbortedItem();
                    extraItems.SetGenerationAbortedItemId(newItemId.Value);

                    // Retries paging after the notice item is added; if this throws, the catch
                    // below returns just the new ID, or null if adding the item itself failed.
                    return this.ListItems.GetNextIDs(pageSize);
                }
                catch (Exception)
                {
                    if (newItemId != null)
                    {
                        return new int[] { newItemId.Value };
                    }

                    return null;
                }
            }
            catch (Exception ex)
            {
                // With nothing collected there is no partial result to annotate, so the original
                // exception propagates with its stack intact.
                if (this.ListItems.GetCount(false) == 0)
                {
                    throw;
                }

                // an exception occurred, but some data has been collected
                // we should return them with this info
                if (extraItems.ErrorItemId != null)
                {
                    // So we've already aborted this operation and added the item.
                    return null;
                }

                // Same pattern as the cancel branch: keep the new ID so it survives a failing
                // retry.
                int? newItemId = null;
                try
                {
                    // The error item's display name is the exception's Message text.
                    newItemId = AddErrorItem(ex);
                    extraItems.SetErrorItemId(newItemId.Value);

                    return this.ListItems.GetNextIDs(pageSize);
                }
                catch (Exception)
                {
                    if (newItemId != null)
                    {
                        return new int[] { newItemId.Value };
                    }

                    return null;
                }
            }
        }

        public void Reset()
        {
            this.ListItems.Reset();
        }

        public virtual ListItem[] GetItems(int[] itemIds)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            return this.ListItems.GetItems(itemIds);
        }

        /// <summary>
        /// Column values come from the wrapper, except for synthetic message items, which get empty
        /// value sets instead.
        /// </summary>
        public virtual ListItemValues[] GetPropertyValues(int[] itemIds, string[] propertyNames)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            // Subclasses map property names to the column objects the wrapper's GetColumnValues
            // accepts.
            object[] columns = ConvertToColumns(propertyNames);

            // GetAll returns null when no message item exists, which keeps the common path to a
            // single wrapper call.
            IList<int> extraItemIds = extraItems.GetAll();
            if (extraItemIds != null)
            {
                var extraItemIdsSet = new HashSet<int>(extraItemIds);
                return GetPropertyValuesExceptExtraItems(itemIds, columns, extraItemIdsSet);
            }
            else
            {
                return this.ListItems.GetColumnValues(itemIds, columns);
            }
        }

        /// <summary>
        /// Returns null when no synthetic item has been added; otherwise a fresh list, so callers
        /// can't alter the tracked IDs.
        /// </summary>
        public IList<int> GetExtraItemIds()
        {
            return this.extraItems.GetAll();
        }

        public async System.Threading.Tasks.Task<OperationResult> ExportItemsAsync(ListViewExportParams parameters, CancellationToken cancellationToken)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            return await ExportItemsInternalAsync(parameters, cancellationToken);
        }

        /// <summary>
        /// Every failure, including cancellation raised by ThrowIfCancellationRequested and a null
        /// document, is returned as a failed OperationResult instead of being thrown.
        /// </summary>
        private async Task<OperationResult> ExportItemsInternalAsync(ListViewExportParams parameters, CancellationToken cancellationToken)
        {
            try
            {
                // The report root object is cast to the document factory; a failing cast is caught
                // below like any other error.
                var documentFactory = (IReportDocumentFactory)await this.AdmObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ReportRoot);
                // Cancellation is checked only between the awaited steps; the steps themselves are
                // not given the token.
                cancellationToken.ThrowIfCancellationRequested();

                var reportDocument = await this.CreateExportDocumentAsync(documentFactory, parameters);
                cancellationToken.ThrowIfCancellationRequested();

                // Calls the protected virtual overload, so a subclass can replace how the document
                // is generated.
                return await this.ExportItemsAsync(reportDocument, parameters.ItemIds);
            }
            catch (Exception ex)
            {
                return new OperationResult(ex);
            }
        }

        protected abstract Task<IReportDocument> CreateExportDocumentAsync(IReportDocumentFactory documentFactory, ListViewExportParams parameters);

        /// <summary>
        /// Does nothing by default; subclasses override it to react to changed parameters.
        /// </summary>
        public virtual void Update(IDictionary<string, object> updateParams)
        {
        }

        public void Ping()
        {
            this.ListItems.Ping();
        }
        #endregion

        #region Protected members

        /// <summary>
        /// Throws InvalidOperationException while unassigned, so Count, paging, fetching, resetting
        /// and pinging all fail until a subclass sets the wrapper.
        /// </summary>
        protected IAdmListItemsWrapper ListItems
        {
            get
            {
                if (this.listItems == null)
                {
                    throw new InvalidOperationException();
                }

                return this.listItems;
            }

            set
            {
                this.listItems = value;
            }
        }

        protected IAdmObjectProvider AdmObjectProvider
        {
            get
            {
                return this.admObjectProvider;
            }
        }

        protected abstract object[] ConvertToColumns(string[] propertyNames);

        protected virtual Task<OperationResult> ExportItemsAsync(IReportDocument reportDocument, int[] itemIds)
        {
            if (reportDocument == null)
            {
                throw new ArgumentNullException("reportDocument");
            }

            return reportDocument.GenerateDocumentAsync(this.listItems, itemIds);
        }

        /// <summary>
        /// Fills the set of columns that ResetColumnValues clears; an override that calls base
        /// keeps these defaults and can add its own.
        /// </summary>
        protected virtual void BuildColumnsToReset(HashSet<string> columnsToReset)
        {
            if (columnsToReset == null)
            {
                throw new ArgumentNullException("columnsToReset");
            }

            // The list includes every property the type-enrichment builders read, along with adm-
            // virtual columns.
            columnsToReset.Add("adspath");
            columnsToReset.Add("userAccountControl");
            columnsToReset.Add("accountExpires");
            columnsToReset.Add("msDS-User-Account-Control-Computed");
            columnsToReset.Add("pwdLastSet");
            columnsToReset.Add("msDS-UserPasswordExpiryTimeComputed");
            columnsToReset.Add("objectClass");
            columnsToReset.Add("groupType");
            columnsToReset.Add("adm-VirtualColumnParent");
            columnsToReset.Add("adm-VirtualColumnAccountExpired");
            columnsToReset.Add("adm-VirtualColumnAccountLockedOut");
            columnsToReset.Add("adm-VirtualColumnDisabled");
            columnsToReset.Add("adm-VirtualColumnMustChangePassword");
            columnsToReset.Add("adm-VirtualColumnPasswordExpired");
            columnsToReset.Add("adm-VirtualColumnPasswordNeverExpires");
            columnsToReset.Add("adm-VirtualColumnGroupTypeNoScope");
            columnsToReset.Add("adm-VirtualColumnGroupScope");
            columnsToReset.Add("adm-VirtualColumnGroupTypeAndScope");
            columnsToReset.Add("adm-VirtualColumnType");
            columnsToReset.Add("adm-AuthenticatorApp");
            columnsToReset.Add("adm-VirtualColumnAuthenticatorApps");
            columnsToReset.Add("mailNickname");
            columnsToReset.Add("msExchRecipientTypeDetails");
        }

        public void ResetColumnValues(int[] itemIds)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            // The case-insensitive set drops names an override adds again in different casing
            // before they reach the wrapper.
            var columnsToReset = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            this.BuildColumnsToReset(columnsToReset);
            this.ListItems.ResetColumnValues(itemIds, columnsToReset.ToArray());
        }

        public virtual void RemoveItems(int[] itemIds)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            this.ListItems.Remove(itemIds);
        }

        /// <summary>
        /// Enriches the returned type infos in place before returning them; for more than 20 IDs
        /// they come back unenriched.
        /// </summary>
        public virtual ListItemTypeInfo[] GetItemTypes(int[] itemIds)
        {
            ListItemTypeInfo[] res = this.ListItems.GetItemTypes(itemIds);

            this.LoadItemTypesAdditionalData(res, itemIds);

            return res;
        }

        /// <summary>
        /// Enriches a single type info from the given items; the same 20-item limit applies, and
        /// the results merge with flags already on the type.
        /// </summary>
        public virtual void LoadItemTypeAdditionalData(ListItemTypeInfo itemType, int[] itemIds)
        {
            if (itemType == null)
            {
                throw new ArgumentNullException("itemType");
            }

            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            ListItemTypeInfo[] itemTypes = new[] { itemType };

            this.LoadItemTypesAdditionalData(itemTypes, itemIds);
        }

        /// <summary>
        /// Aborts the wrapper's generation if a wrapper is assigned; any exception from Abort is
        /// ignored, so disposal does not throw.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.listItems != null)
            {
                try
                {
                    this.listItems.Abort();
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        private int AddGenerationAbortedItem()
        {
            // The display name is a localized resource string, and the item is tagged with the
            // info display type.
            string displayName = this.resourceProvider.GetString("Common.OperationCanceledByUser_Srv");

            return AddExtraItem(displayName, infoMessageDisplayType);
        }

        private int? AddErrorItem(Exception exception)
        {
            int? itemId = AddExtraItem(exception.Message, errorMessageDisplayType);
            return itemId;
        }

        private int AddExtraItem(string displayName, string displayType)
        {
            // A list-items builder obtained from the backend root DSE is bound to the current
            // wrapper, and the ID it returns for the custom item is the one tracked in extraItems.
            IAdmRootDseWrapper backendRootDse = (IAdmRootDseWrapper)this.admObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.BackendRootDse);
            var listItemsBuilder = backendRootDse.CreateListItemsBuilder(this.ListItems);
            int itemId = listItemsBuilder.AddCustomItem(-1, displayName, displayType, null);

            return itemId;
        }

        /// <summary>
        /// Example: itemIds [5, 9, 7] with extra set {9}. At i=1, propertiesToGet becomes [5]; then
        /// 7 is added, giving [5, 7]. Values are fetched for those two IDs and merged back as [v5,
        /// empty, v7].
        /// </summary>
        private ListItemValues[] GetPropertyValuesExceptExtraItems(int[] itemIds, object[] columns, HashSet<int> extraItemIds)
        {
            // Stays null until an extra ID is seen, so a page without message items needs no
            // copying and goes straight to the wrapper.
            List<int> propertiesToGet = null;

            for (int i = 0; i < itemIds.Length; i++)
            {
                int itemId = itemIds[i];

                if (extraItemIds.Contains(itemId))
                {
                    if (propertiesToGet == null)
                    {
                        propertiesToGet = new List<int>(itemIds.Length);
                        // Backfills the regular IDs seen before the first extra ID, keeping their
                        // original order.
                        for (int j = 0; j < i; j++)
                        {
                            propertiesToGet.Add(itemIds[j]);
                        }
                    }
                }
                else if (propertiesToGet != null)
                {
                    propertiesToGet.Add(itemId);
                }
            }

            if (propertiesToGet == null)
            {
                return this.ListItems.GetColumnValues(itemIds, columns);
            }
            else
            {
                ListItemValues[] items;
                // Every requested ID was a message item, so the wrapper is not called at all.
                if (propertiesToGet.Count == 0)
                {
                    items = new ListItemValues[0];
                }
                else
                {
                    items = this.ListItems.GetColumnValues(propertiesToGet.ToArray(), columns);
                }

                // will have to generate the results
                ListItemValues[] res = new ListItemValues[itemIds.Length];
                int ixNext = 0;
                for (int i = 0; i < itemIds.Length; i++)
                {
                    int itemId = itemIds[i];
                    // propertiesToGet keeps the itemIds order, so one forward cursor matches each
                    // fetched value to its slot; a repeated regular ID consumes its own entry each
                    // time.
                    if ((ixNext < propertiesToGet.Count) && (itemId == propertiesToGet[ixNext]))
                    {
                        res[i] = items[ixNext];
                        ixNext++;

                        continue;
                    }

                    // Message items get an empty property collection in place of fetched values.
                    res[i] = new ListItemValues(new AdmSearchResultPropertyCollection(), null);
                }

                return res;
            }
        }

        /// <summary>
        /// Holds at most one cancel-notice ID and one error ID; every access takes lock(this), so
        /// concurrent readers and writers see consistent values.
        /// </summary>
        private class ListViewExtraItems
        {
            private int? generationAbortedItemId;
            private int? errorItemId;

            public int? GenerationAbortedItemId
            {
                get
                {
                    lock (this)
                    {
                        return this.generationAbortedItemId;
                    }
                }
            }

            public int? ErrorItemId
            {
                get
                {
                    lock (this)
                    {
                        return this.errorItemId;
                    }
                }
            }

            public void SetGenerationAbortedItemId(int itemId)
            {
                lock (this)
                {
                    this.generationAbortedItemId = itemId;
                }
            }

            public void SetErrorItemId(int itemId)
            {
                lock (this)
                {
                    this.errorItemId = itemId;
                }
            }

            /// <summary>
            /// Returns a new list with the cancel ID first and the error ID second, or null when
            /// neither is set; callers treat null as needing no filtering.
            /// </summary>
            public IList<int> GetAll()
            {
                lock (this)
                {
                    if (!this.generationAbortedItemId.HasValue && !this.errorItemId.HasValue)
                    {
                        return null;
                    }

                    var res = new List<int>(2);
                    if (this.generationAbortedItemId.HasValue)
                    {
                        res.Add(this.generationAbortedItemId.Value);
                    }

                    if (this.errorItemId.HasValue)
                    {
                        res.Add(this.errorItemId.Value);
                    }

                    return res;
                }
            }
        }

        #region LoadItemTypesAdditionalData
        /// <summary>
        /// Example: ten IDs whose types are user and group create two builders. One
        /// GetPropertyValues call fetches objectClass plus both builders' properties. Each row goes
        /// to the builder keyed by its last objectClass value, and each builder then writes its
        /// flags to its type info.
        /// </summary>
        private void LoadItemTypesAdditionalData(ListItemTypeInfo[] itemTypes, int[] itemIds)
        {
            if (itemTypes == null)
            {
                throw new ArgumentNullException("itemTypes");
            }

            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            // More than LoadAdditionalDataCountLimit IDs returns early and leaves the type infos
            // untouched.
            if (itemIds.Length > LoadAdditionalDataCountLimit)
            {
                return;
            }

            // Keyed case-insensitively, which matches the objectClass lookup further down.
            var objectTypeToBuilder = new Dictionary<string, AdditionalDataBuilder>(StringComparer.OrdinalIgnoreCase);

            // fill our dictionary
            for (int i = 0; i < itemTypes.Length; i++)
            {
                ListItemTypeInfo item = itemTypes[i];

                if ((item.EntityType != ListItemEntityType.DirectoryObject) ||
                    (item.EntitySubtype == null))
                {
                    continue;
                }

                var doSubtype = item.EntitySubtype as DirectoryObjectEntitySubtype;
                if (doSubtype == null)
                {
                    continue;
                }

                // Only the first type info for each object type gets a builder; later infos with
                // the same type are not enriched.
                if (objectTypeToBuilder.ContainsKey(doSubtype.ObjectType))
                {
                    continue;
                }

                AdditionalDataBuilder addDataBuilder = null;
                // These mailbox-like classes share the user builder; groups and contacts share one
                // builder, computers use the account-only builder, and any other type gets none.
                if (StringComparer.OrdinalIgnoreCase.Equals(doSubtype.ObjectType, "user") ||
                    StringComparer.OrdinalIgnoreCase.Equals(doSubtype.ObjectType, "inetOrgPerson") ||
                    StringComparer.OrdinalIgnoreCase.Equals(doSubtype.ObjectType, "adm-LinkedMailbox") ||
                    StringComparer.OrdinalIgnoreCase.Equals(doSubtype.ObjectType, "adm-RoomMailbox") ||
                    StringComparer.OrdinalIgnoreCase.Equals(doSubtype.ObjectType, "adm-EquipmentMailbox"))
                {
                    addDataBuilder = new UserAdditionalDataBuilder(item, this);
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(doSubtype.ObjectType, "group"))
                {
                    addDataBuilder = new ContactOrGroupAdditionalDataBuilder(item, this);
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(doSubtype.ObjectType, "contact"))
                {
                    addDataBuilder = new ContactOrGroupAdditionalDataBuilder(item, this);
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(doSubtype.ObjectType, "computer"))
                {
                    addDataBuilder = new AccountAdditionalDataBuilder(item, this);
                }

                if (addDataBuilder != null)
                {
                    objectTypeToBuilder.Add(doSubtype.ObjectType, addDataBuilder);
                }
            }

            // No enrichable types were found, so no column query is made.
            if (objectTypeToBuilder.Count == 0)
            {
                return;
            }

            // objectClass is always requested because it routes each row to its builder.
            HashSet<string> requiredProperties = new HashSet<string>();
            requiredProperties.Add("objectClass");
            foreach (var entry in objectTypeToBuilder)
            {
                entry.Value.AddRequiredPropertyNames(requiredProperties);
            }

            // do the request
            var vals = this.GetPropertyValues(itemIds, requiredProperties.ToArray());
            // The rows come from the virtual GetPropertyValues, so message items yield empty value
            // sets rather than directory data.
            foreach (var itemValon in vals)
            {
                object[] oc = itemValon.GetColumnValues("objectClass");

                if (oc == null)
                {
                    continue;
                }

                if (oc.Length == 0)
                {
                    continue;
                }

                // The last objectClass entry is taken as the item's class; a row whose class has
                // no builder is ignored.
                string curClass = (string)oc[oc.Length - 1];

                AdditionalDataBuilder bld;
                if (objectTypeToBuilder.TryGetValue(curClass, out bld))
                {
                    bld.ProcessItemValues(itemValon);
                }
            }

            // Results are written only after every row is processed, so each type info receives
            // its combined flags once.
            foreach (var entry in objectTypeToBuilder)
            {
                entry.Value.AssignResult();
            }
        }

        /// <summary>
        /// Accumulates DirectoryObjectListItemTypeInfoFlags for one type: it starts from the type's
        /// existing AdditionalData, ORs in flags for each row, then writes them back in
        /// AssignResult.
        /// </summary>
        private abstract class AdditionalDataBuilder
        {
            private readonly ListItemTypeInfo typeInfo;
            private readonly ListViewDataProvider owner;
            private DirectoryObjectListItemTypeInfoFlags additionalData;

            protected AdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider owner)
            {
                this.typeInfo = typeInfo;
                this.owner = owner;

                this.additionalData = DirectoryObjectListItemTypeInfoFlags.None;

                // Existing data of another type raises InvalidCastException, which is caught, so
                // None stays the starting point.
                if (typeInfo.AdditionalData != null)
                {
                    try
                    {
                        this.additionalData = (DirectoryObjectListItemTypeInfoFlags)this.typeInfo.AdditionalData;
                    }
                    catch (InvalidCastException)
                    {
                    }
                }
            }

            protected DirectoryObjectListItemTypeInfoFlags AdditionalData
            {
                get
                {
                    return this.additionalData;
                }

                set
                {
                    this.additionalData = value;
                }
            }

            protected ListViewDataProvider Owner
            {
                get
                {
                    return this.owner;
                }
            }

            public abstract void AddRequiredPropertyNames(HashSet<string> container);

            public void AssignResult()
            {
                this.typeInfo.AdditionalData = this.additionalData;
            }

            public abstract void ProcessItemValues(ListItemValues itemValues);

            /// <summary>
            /// Resolves adspath to a domain name and then to that managed domain's Exchange
            /// organization types. A missing path, domain name or managed domain yields null, and
            /// callers then add no Exchange flags.
            /// </summary>
            protected ADM_EXCHANGE_ORGTYPE_ENUM? GetDomainExchangeOrganizationType(ListItemValues itemValues)
            {
                var dsPath = (AdsPath)itemValues.GetColumnValue("adspath");

                if (dsPath == null)
                {
                    return null;
                }

                string domain = this.owner.adsiConvert.GetObjectDomainName(dsPath);

                if (string.IsNullOrEmpty(domain))
                {
                    return null;
                }

                var managedDomain = this.owner.managedDomainsUtils.GetDomain(domain);

                if (managedDomain == null)
                {
                    return null;
                }

                return managedDomain.AvailableExchangeOrganizationTypes;
            }
        }

        /// <summary>
        /// Sets enabled and disabled account flags from userAccountControl; it is used directly for
        /// computers and as the base for users.
        /// </summary>
        private class AccountAdditionalDataBuilder : AdditionalDataBuilder
        {
            public AccountAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider owner)
                : base(typeInfo, owner)
            {
            }

            public override void AddRequiredPropertyNames(HashSet<string> container)
            {
                container.Add("userAccountControl");
            }

            public override void ProcessItemValues(ListItemValues itemValues)
            {
                object val = itemValues.GetColumnValue("userAccountControl");

                if (val != null)
                {
                    // A set bit of value 2 marks the row as disabled, otherwise enabled. For
                    // example, 514 (512 | 2) adds HasDisabledAccount and 512 adds
                    // HasEnabledAccount; the boxed value must be an int.
                    if (((int)val & 2) != 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasDisabledAccount;
                    }
                    else
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasEnabledAccount;
                    }
                }
                else
                {
                    // A missing value sets both flags.
                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasDisabledAccount;
                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasEnabledAccount;
                }
            }
        }

        /// <summary>
        /// Adds lockout and Exchange-recipient flags to the account flags. The recipient flags
        /// depend on the domain's Exchange organization types and, on-premises, on mailNickname and
        /// msExchRecipientTypeDetails.
        /// </summary>
        private class UserAdditionalDataBuilder : AccountAdditionalDataBuilder
        {
            public UserAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider owner)
                : base(typeInfo, owner)
            {
            }

            public override void AddRequiredPropertyNames(HashSet<string> container)
            {
                base.AddRequiredPropertyNames(container);

                container.UnionWith(new[]
                {
                    "msDS-User-Account-Control-Computed",
                    "adspath",
                    "mailNickname",
                    "msExchRecipientTypeDetails"
                });
            }

            public override void ProcessItemValues(ListItemValues itemValues)
            {
                base.ProcessItemValues(itemValues);

                object val = itemValues.GetColumnValue("msDS-User-Account-Control-Computed");
                if (val != null)
                {
                    // A set bit of value 16 in the computed control value adds HasLockedAccount; a
                    // clear bit adds nothing.
                    if (((int)val & 16) != 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasLockedAccount;
                    }
                }

                ADM_EXCHANGE_ORGTYPE_ENUM? domainExtype = this.GetDomainExchangeOrganizationType(itemValues);

                if (domainExtype != null)
                {
                    // On-premises, a mailNickname makes the row a recipient classified by
                    // msExchRecipientTypeDetails; without one it adds HasNotExchangeRecipient.
                    if ((domainExtype.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXORGTYPE_ONPREMISE) > 0)
                    {
                        if (itemValues.GetColumnValue("mailNickname") != null)
                        {
                            object recipientTVal = itemValues.GetColumnValue("msExchRecipientTypeDetails");

                            bool skipRecipientTypeDetails = false;

                            if (recipientTVal != null)
                            {
                                // Unboxed as long, so the stored value must be a boxed long.
                                var details = (long)recipientTVal;

                                if (IsMailbox(details))
                                {
                                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailbox;

                                    // Example: details 4 gives HasOnPremiseMailbox plus
                                    // HasOnPremiseSharedMailbox; 1 or 2 gives HasOnPremiseMailbox
                                    // plus HasOnPremiseUserOrLinkedMailbox.
                                    if (details == 4L)
                                    {
                                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseSharedMailbox;
                                    }

                                    if ((details == 1L) ||
                                        (details == 2L))
                                    {
                                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseUserOrLinkedMailbox;
                                    }
                                }
                                else if (IsMailEnabledUser(details))
                                {
                                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailEnabledRecipient;
                                }
                                else if (IsRemoteMailbox(details))
                                {
                                    this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
                                }
                                else
                                {
                                    skipRecipientTypeDetails = true;
                                }
                            }
                            else
                            {
                                skipRecipientTypeDetails = true;
                            }

                            // A missing or unrecognised value sets both the mailbox flag and the
                            // mail-enabled flag.
                            if (skipRecipientTypeDetails)
                            {
                                this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailbox;
                                this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailEnabledRecipient;
                            }
                        }
                        else
                        {
                            this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasNotExchangeRecipient;
                        }
                    }

                    // The cloud and TX checks are independent of the on-premises branch, so a
                    // domain with several organization types can add flags from each.
                    if ((domainExtype.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXORGTYPE_CLOUD) > 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
                    }

                    if ((domainExtype.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXORGTYPE_TX) > 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeExternalRecipient;
                    }
                }
            }

            /// <summary>
            /// Matches only the listed values exactly; a combined value such as 3 matches none of
            /// the three helpers and falls through to the skip branch.
            /// </summary>
            private static bool IsMailbox(long recipientType)
            {
                return
                    recipientType == 1L ||
                    recipientType == 2L ||
                    recipientType == 4L ||
                    recipientType == 8L ||
                    recipientType == 16L ||
                    recipientType == 32L ||
                    recipientType == 8388608L ||
                    recipientType == 536870912L ||
                    recipientType == 68719476736L ||
                    recipientType == 137438953472L ||
                    recipientType == 549755813888L ||
                    recipientType == 1099511627776L ||
                    recipientType == 2199023255552L ||
                    recipientType == 4398046511104L;
            }

            private static bool IsMailEnabledUser(long recipientType)
            {
                return
                    recipientType == 128L;
            }

            private bool IsRemoteMailbox(long recipientType)
            {
                return
                    recipientType == 2147483648L ||
                    recipientType == 8589934592L ||
                    recipientType == 17179869184L ||
                    recipientType == 34359738368L ||
                    recipientType == 274877906944L ||
                    recipientType == 8796093022208L;
            }
        }

        /// <summary>
        /// Sets only Exchange-recipient flags. On-premises, the presence of mailNickname chooses
        /// mail-enabled versus not a recipient, and a cloud organization adds
        /// HasExchangeOnlineRecipient.
        /// </summary>
        private class ContactOrGroupAdditionalDataBuilder : AdditionalDataBuilder
        {
            public ContactOrGroupAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider owner)
                : base(typeInfo, owner)
            {
            }

            public override void AddRequiredPropertyNames(HashSet<string> container)
            {
                container.UnionWith(new[]
                {
                    "adspath",
                    "mailNickname"
                });
            }

            public override void ProcessItemValues(ListItemValues itemValues)
            {
                ADM_EXCHANGE_ORGTYPE_ENUM? domainExtype = this.GetDomainExchangeOrganizationType(itemValues);

                if (domainExtype != null)
                {
                    if ((domainExtype.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXORGTYPE_ONPREMISE) > 0)
                    {
                        if (itemValues.GetColumnValue("mailNickname") != null)
                        {
                            this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailEnabledRecipient;
                        }
                        else
                        {
                            this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasNotExchangeRecipient;
                        }
                    }

                    if ((domainExtype.Value & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXORGTYPE_CLOUD) > 0)
                    {
                        this.AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
                    }
                }
            }
        }
        #endregion
    }
}
