/*
 * Holds a report's list items in memory, each under an integer ID given in insertion order and
 * paired with a cached search result that also serves as that item's column-value cache. Items are
 * added from search results, directory objects, searchers, log records or custom entries. Readers
 * page through IDs with the built-in cursor or with separate iterators. GetColumnValues fills
 * requested columns from the cache and fetches only what is missing, in this order: a GUID search,
 * per-object binding, custom column generators, then virtual column calculators. The ID list, ID
 * map, cursor and flags are guarded by a lock on the items list. Generation ends when Completed is
 * set, when Abort is called, or with an error that paging rethrows once a reader reaches the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Remoting;
using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;
using IReportCustomColumn = Daldalio.Adaxes.Reports.IReportCustomColumn;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    /// <summary>
    /// Controls generation of the list items.
    /// </summary>
    [ComVisible(true)]
    public class AdmListItems : MarshalByRefObjectBase, IAdmListItems, IAdmListItemIterator, IListItemChangesTracker
    {
        #region Private fields

        /// <summary>
        /// Position of the built-in cursor used by GetNextIDs, GetNext and Reset; iterators from
        /// CreateIterator keep their own position. It is read and written only under the lock on
        /// items.
        /// </summary>
        int index;
        /// <summary>
        /// Error that ended generation, set by Abort or through the internal Exception property;
        /// GetNextPageItemCount throws it once a reader has consumed every item added before it.
        /// </summary>
        Exception exception;
        /// <summary>
        /// Once true, Abort does nothing, and a reader that reaches the end of the list gets null
        /// instead of an empty page.
        /// </summary>
        bool completed;
        /// <summary>
        /// Set by Abort; NextSearchResult checks it on every poll, so a running Add(searcher) loop
        /// stops adding results.
        /// </summary>
        bool aborted;

        /// <summary>
        /// Last assigned ID. AddItemToCollection pre-increments it, so the first item gets ID 1 and
        /// IDs are not reused. Copy carries it over so items added to the copy don't collide with
        /// copied IDs.
        /// </summary>
        int nextItemId;
        /// <summary>
        /// Report arguments passed to custom columns when their value references are resolved and
        /// their values generated.
        /// </summary>
        IAdmReportArguments args;

        /// <summary>
        /// Client context and pipelining flag used whenever an item is bound to its directory
        /// object or a searcher is built to fetch missing properties.
        /// </summary>
        ClientContext clientContext;
        bool pipelined;

        // Log entries produced during the generation of list items.
        IAdmExecutionLogEntryCollection generationLog;

        // Log entries produced during the retrieval of the data for generated list items.
        IAdmExecutionLogEntryCollection dataRetrievalLog;

        /// <summary>
        /// Created on the first string color conversion and reused afterwards.
        /// </summary>
        ColorConverter colorConverter;

        /// <summary>
        /// Becomes true when an added or copied AD object item's search result is marked deleted.
        /// CreateSearcherToFetchPropertyValuesFromAD then includes tombstones, so deleted objects
        /// can still be found by GUID.
        /// </summary>
        bool containsDeletedObjects;

        /// <summary>
        /// Item IDs in insertion order, which is the sequence the cursors page through. The list
        /// object is also the lock for the ID map, the cursor and the flags.
        /// </summary>
        private List<int> items = [];
        /// <summary>
        /// Maps each item ID to its item and cached search result; every ID appended to items gets
        /// an entry here in the same locked step.
        /// </summary>
        private Dictionary<int, ListItemData> idToItemMap = [];

        // Populated by FetchValuesForCustomColumns().
        Dictionary<string, IAdmReportCustomColumn> columnIdToResolvedColumn =
            new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Shared by every virtual column calculation for this instance, so directory objects it
        /// looks up stay cached across GetColumnValues calls.
        /// </summary>
        GetColumnRawValueContext virtualColumnValueContext = new();

        #endregion

        #region Construction and destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmListItems"/> class.
        /// </summary>
        /// <param name="clientContext">The original initiator of the request.</param>
        /// <param name="pipelined"><see langword="true"/> to create a pipelined connection.</param>
        /// <param name="args">Arguments used when generating the report.</param>
        public AdmListItems(ClientContext clientContext, bool pipelined, IAdmReportArguments args)
        {
            // Nothing is fetched here; the list starts empty and not completed, and items arrive
            // through the Add overloads.
            this.clientContext = clientContext;
            this.pipelined = pipelined;
            this.args = args;
        }

        #endregion

        #region IAdmListItems members

        public bool Completed
        {
            get => completed;
            // The internal setter lets the producer mark the list finished; Copy sets it on the
            // copy right away.
            internal set => completed = value;
        }

        public bool Aborted => aborted;

        public object GenerationException => exception;

        /// <summary>
        /// Both logs are created on first access, so reading them never returns null. GenerationLog
        /// receives warnings for rejected items, and DataRetrievalLog receives warnings from
        /// resolving custom columns.
        /// </summary>
        public IAdmExecutionLogEntryCollection GenerationLog => generationLog ??= new AdmExecutionLogEntryCollection();
        public IAdmExecutionLogEntryCollection DataRetrievalLog => dataRetrievalLog ??= new AdmExecutionLogEntryCollection();

        /// <summary>
        /// Under the lock, a completed list is left untouched. Otherwise an abort exception is
        /// recorded unless an error is already there, so an earlier error is kept, and the aborted
        /// flag is set. The GenerationAborted event is raised after the lock is released, so
        /// handlers run without holding it.
        /// </summary>
        public virtual void Abort()
        {
            lock (items)
            {
                if (completed)
                {
                    // Already completed at the moment, cannot abort
                    return;
                }

                if (exception == null)
                {
                    exception = new ListItemsGenerationAbortedException();
                }

                aborted = true;
            }

            OnGenerationAborted(EventArgs.Empty);
        }

        /// <returns>
        /// <para>
        /// Search results corresponding to itemIDs passed to the method. The order of search results in the returned
        /// array corresponds to the order of item IDs. In other words, the first search result corresponds to the
        /// first item ID, the second -- to the second and so on.
        /// </para>
        /// <para>
        /// If there is no item with an ID passed at the corresponding index, null is returned at that index.</para>
        /// </returns>
        public IAdmSearchResult[] GetColumnValues(int[] itemIDsArg, object[] columnsArg)
        {
            // An empty ID array returns an empty result before the columns are validated, so
            // columnsArg is only checked when at least one ID is given.
            if (itemIDsArg == null) throw new ArgumentNullException(nameof(itemIDsArg));
            if (itemIDsArg.Length == 0) return [];

            if (columnsArg == null) throw new ArgumentNullException(nameof(columnsArg));
            if (columnsArg.Length == 0) throw new ArgumentException(AdsiStrings.ErrorNoColumnsSpecified, nameof(columnsArg));

            // Splits the requested columns into three groups. Plain directory property names and
            // custom column objects go in the returned list, calculated properties go in the first
            // out collection, and virtual column names go in the second. Virtual columns also add
            // the properties they depend on to the returned list.
            List<string> calculatedProperties = [];
            HashSet<string> virtualColumns = new(StringComparer.OrdinalIgnoreCase);
            List<object> adsPropertyOrCalculatedPropertyNames = GetNormalizedColumnList(columnsArg,
                                                                                           calculatedProperties,
                                                                                           virtualColumns);

            // Work lists gathered while scanning the items: property names to search for, GUIDs to
            // search by, and per-column or per-GUID groups of items whose values must be computed.
            // Each fetch step later writes values into both the item's cached search result and
            // the returned result.
            HashSet<string> missingAdsPropertyNames = new(StringComparer.OrdinalIgnoreCase);
            List<object> objectGuidsToSearchInAD = [];

            Dictionary<string, List<ItemDataAndSearchResult>>
                missingVirtualColumnsToSearchResultMap = new(StringComparer.OrdinalIgnoreCase);
            // Keyed by GUID bytes with a content comparer, so items whose search results hold
            // equal GUID arrays share one entry.
            Dictionary<byte[], SearchResultList> objectGuidToSearchResults = new(ByteArrayComparer.Default);
            Dictionary<IAdmReportCustomColumn, List<ItemDataAndSearchResult>> missingCustomColumnsToSearchResultMap =
                new(ObjectReferenceEqualityComparer<IAdmReportCustomColumn>.Instance);
            Dictionary<byte[], FetchCalculatedPropertyInfo>
                missingCalculatedPropertyNamesToItemId = new(ByteArrayComparer.Default);
            // Created only when some item needs a calculated property, has no bound object, has a
            // path, and lacks objectClass.
            HashSet<ListItemData> objectsNeedingObjectClass = null;

            // A slot stays null when its ID is not in the list. Each known item gets a fresh
            // result that receives cached property objects, so callers get a separate result per
            // requested ID.
            IAdmSearchResult[] results = new IAdmSearchResult[itemIDsArg.Length];
            for (var i = 0; i < itemIDsArg.Length; i++)
            {
                ListItemData itemData = GetItemData(itemIDsArg[i], false);
                if (itemData?.SearchResult != null)
                {
                    // Makes sure each item's GUID is queued at most once, even when several of its
                    // properties are missing.
                    var objectGuidAdded = false;

                    results[i] = new AdmSearchResult();

                    foreach (var adsPropNameOrColRef in adsPropertyOrCalculatedPropertyNames)
                    {
                        var adsPropOrCalcPropName = adsPropNameOrColRef as string;
                        if (!string.IsNullOrEmpty(adsPropOrCalcPropName))
                        {
                            StringComparer stringComparer = StringComparer.InvariantCultureIgnoreCase;

                            // adspath is not a stored property: the cached AdsPath is copied to
                            // the result. When the cached path is null, the else-if branches below
                            // are skipped and the name falls through to the missing-property
                            // handling, and FetchPropertyValuesFromAD later sets the path from the
                            // GUID search.
                            if (stringComparer.Compare(adsPropOrCalcPropName, "adspath") == 0)
                            {
                                AdsPath adsPath = AdmSearchResult.ToAdmSearchResult(itemData.SearchResult).AdsPath;
                                if (adsPath != null)
                                {
                                    AdmSearchResult.ToAdmSearchResult(results[i]).AdsPath = adsPath;
                                    continue;
                                }
                            }
                            else if (stringComparer.Equals(adsPropOrCalcPropName, "name") &&
                                     itemData.Item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT &&
                                     itemData.SearchResult.AdsPath != null)
                            {
                                results[i].AddEx("name",
                                    ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                                    DisplayNameBuilder.GetNameOnly(
                                        itemData.SearchResult.GetObjectDN(),
                                        Utils.ServiceContext.Instance));

                                continue;
                            }
                            else if (stringComparer.Compare(adsPropOrCalcPropName, "isDeleted") == 0)
                            {
                                results[i].AddEx("isDeleted",
                                    ADSTYPEENUM.ADSTYPE_BOOLEAN,
                                    itemData.SearchResult.IsDeleted);

                                continue;
                            }
                            else if (itemData.SearchResult.ContainsProperty(adsPropOrCalcPropName))
                            {
                                IAdmSearchResultProperty buf = itemData.SearchResult.GetPropertyByName(adsPropOrCalcPropName);

                                results[i].Add(buf);
                                continue;
                            }
                            else if (itemData.Item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST &&
                                     stringComparer.Compare(adsPropOrCalcPropName, "name") == 0)
                            {
                                //ADSI pseudo list. Its search result contains adm-DescriptionOfOperationToApprove attribute only
                                var calcPropValue = GetApprovalRequestName(itemData);
                                itemData.SearchResult.AddEx("name", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, calcPropValue);
                                results[i].AddEx("name", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, calcPropValue);
                                continue;
                            }

                            // Every unresolved name goes into one shared set, so the single GUID
                            // search loads the union of missing properties for all items. Example:
                            // item 1 misses mail and item 2 misses title; both GUIDs are searched
                            // with mail and title, and each item receives every fetched value.
                            missingAdsPropertyNames.Add(adsPropOrCalcPropName);

                            if (!objectGuidAdded)
                            {
                                objectGuidAdded = true;

                                // Items without an objectGuid can't be matched to search results,
                                // so their missing properties stay absent from the returned
                                // result.
                                byte[] objectGuid = GetObjectGuid(itemData.SearchResult);
                                if (objectGuid != null)
                                {
                                    objectGuidsToSearchInAD.Add(objectGuid);
                                    // When two list items share a GUID, both pairs of cached and
                                    // returned results join the same SearchResultList, so one
                                    // search result fills all of them.
                                    if (objectGuidToSearchResults.TryGetValue(objectGuid, out SearchResultList list))
                                    {
                                        list.AddSearchResults(itemData.SearchResult, results[i]);
                                    }
                                    else
                                    {
                                        list = new SearchResultList(itemData.SearchResult, results[i]);
                                        objectGuidToSearchResults[objectGuid] = list;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // user-defined reports column
                            IAdmReportCustomColumn customColumn = (IAdmReportCustomColumn)adsPropNameOrColRef;
                            // Custom column values are cached under the column ID. On a miss, the
                            // item is queued under the column object, which is compared by
                            // reference, so the column is generated once for all its queued items.
                            if (itemData.SearchResult.ContainsProperty(customColumn.ID))
                            {
                                // avoid recalculation if column exists
                                IAdmSearchResultProperty buf = itemData.SearchResult.GetPropertyByName(customColumn.ID);
                                results[i].Add(buf);
                            }
                            else
                            {
                                var itemDataAndSearchResult = new ItemDataAndSearchResult(itemData, results[i]);
                                if (missingCustomColumnsToSearchResultMap.ContainsKey(customColumn))
                                {
                                    missingCustomColumnsToSearchResultMap[customColumn].Add(
                                        itemDataAndSearchResult);
                                }
                                else
                                {
                                    List<ItemDataAndSearchResult> list = [itemDataAndSearchResult];
                                    missingCustomColumnsToSearchResultMap[customColumn] = list;
                                }
                            }
                        }
                    }

                    // Calculated properties are not requested from the GUID search. Missing ones
                    // are grouped per object GUID and later read by binding to the object, once
                    // per GUID.
                    foreach (var missingColumn in calculatedProperties)
                    {
                        if (itemData.SearchResult.ContainsProperty(missingColumn))
                        {
                            // avoid recalculation if column exists
                            IAdmSearchResultProperty buf = itemData.SearchResult.GetPropertyByName(missingColumn);
                            results[i].Add(buf);
                        }
                        else
                        {
                            // objectGuid might be loaded (in case there is virtual column as well)
                            byte[] guid = GetObjectGuid(itemData.SearchResult);
                            // Items without a GUID get no calculated values.
                            if (guid != null)
                            {
                                // A property name not yet recorded for this GUID is added to the
                                // shared set. A name that is already there means another list item
                                // with the same GUID, so that item's cached and returned results
                                // are joined to the group.
                                if (missingCalculatedPropertyNamesToItemId.ContainsKey(guid))
                                {
                                    FetchCalculatedPropertyInfo fetchInfo =
                                        missingCalculatedPropertyNamesToItemId[guid];
                                    if (!fetchInfo.PropertiesToCalculate.Contains(missingColumn))
                                    {
                                        fetchInfo.PropertiesToCalculate.Add(missingColumn);
                                    }
                                    else
                                    {
                                        fetchInfo.SearchResults.AddSearchResults(itemData.SearchResult, results[i]);
                                    }
                                }
                                else
                                {
                                    // First calculated property for this GUID: the group starts
                                    // with this item's cached and returned results.
                                    missingCalculatedPropertyNamesToItemId[guid] =
                                        new FetchCalculatedPropertyInfo(itemData, results[i], missingColumn);
                                }

                                // Having ObjectClass in the attribute set greatly accelerates many forms of updating the
                                // attributes are loaded (Computer Changes). We want to load ObjectClass along, and separately if
                                // it is not already in the cached attributes. The simplest solution would be to call GetInfoEx
                                // to load ObjectClass, but this requires creating an object for every item, which degrades
                                // performance too much. But since we don't yet need the object, we need only load the attribute
                                // itself, which would also accelerate the computer updates.

                                if (itemData.ADObject == null)
                                {
                                    // Only items that still need binding, have a path and lack
                                    // objectClass are collected;
                                    // FetchValuesForAdaxesCalculatedProperties loads objectClass
                                    // for them before binding.
                                    IAdmSearchResult sr = itemData.SearchResult;
                                    if (sr?.AdsPath != null && !itemData.SearchResult.ContainsProperty("objectClass"))
                                    {
                                        objectsNeedingObjectClass ??=
                                            new HashSet<ListItemData>(ObjectReferenceEqualityComparer<ListItemData>.Instance);
                                        objectsNeedingObjectClass.Add(itemData);
                                    }
                                }
                            }
                        }
                    }

                    // Virtual columns are computed from other properties of the cached search
                    // result. GetNormalizedColumnList put their underlying properties in the
                    // requested list, so those values are fetched before the virtual calculation
                    // runs.
                    foreach (var missingColumn in virtualColumns)
                    {
                        if (itemData.SearchResult.ContainsProperty(missingColumn))
                        {
                            // avoid recalculation if column exists
                            IAdmSearchResultProperty buf = itemData.SearchResult.GetPropertyByName(missingColumn);
                            results[i].Add(buf);
                        }
                        else
                        {
                            var itemDataAndSearchResult = new ItemDataAndSearchResult(itemData, results[i]);
                            if (missingVirtualColumnsToSearchResultMap.ContainsKey(missingColumn))
                            {
                                missingVirtualColumnsToSearchResultMap[missingColumn].Add(itemDataAndSearchResult);
                            }
                            else
                            {
                                List<ItemDataAndSearchResult> list = [itemDataAndSearchResult];
                                missingVirtualColumnsToSearchResultMap[missingColumn] = list;
                            }
                        }
                    }
                }
            }

            // The fetch steps run in this order: directory search, calculated properties, custom
            // columns, then virtual columns, so virtual column calculations see the properties
            // filled by the earlier steps. Each step runs only if the scan found something
            // missing.
            if (objectGuidsToSearchInAD.Count > 0)
            {
                FetchPropertyValuesFromAD(objectGuidsToSearchInAD,
                                          missingAdsPropertyNames,
                                          objectGuidToSearchResults);
            }

            if (missingCalculatedPropertyNamesToItemId.Count > 0)
            {
                FetchValuesForAdaxesCalculatedProperties(missingCalculatedPropertyNamesToItemId.Values, objectsNeedingObjectClass);
            }

            if (missingCustomColumnsToSearchResultMap.Count > 0)
            {
                // Custom column generators receive this instance, so they can read other columns
                // through it while producing their values.
                FetchValuesForCustomColumns(missingCustomColumnsToSearchResultMap);
            }

            if (missingVirtualColumnsToSearchResultMap.Count > 0)
            {
                FetchValuesForVirtualColumns(missingVirtualColumnsToSearchResultMap);
            }

            return results;
        }

        /// <summary>
        /// Throws only when the caller asks for a finished list. Otherwise it returns a copy taken
        /// under the lock, which later additions don't change.
        /// </summary>
        public int[] GetAllItemIDs(bool throwIfGenerationNotCompleteArg)
        {
            if (throwIfGenerationNotCompleteArg && !Completed)
                throw new InvalidOperationException(AdsiStrings.ErrorListGenerationIsNotCompleted);

            lock (items)
            {
                return [.. items];
            }
        }

        /// <summary>
        /// Counts every item added so far, regardless of cursor position, unless the caller
        /// requires a finished list.
        /// </summary>
        public int GetCount(bool throwIfGenerationNotCompleteArg)
        {
            if (throwIfGenerationNotCompleteArg && !Completed)
                throw new InvalidOperationException(AdsiStrings.ErrorListGenerationIsNotCompleted);

            lock (items)
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown ID.
        /// </summary>
        public IAdmListItem GetItem(int itemIdArg)
        {
            return GetItemData(itemIdArg, true).Item;
        }

        /// <summary>
        /// Unlike GetColumnValues and GetItemStyles, any unknown ID throws KeyNotFoundException and
        /// no partial result is returned. The whole lookup runs under one lock, so all items come
        /// from the same state.
        /// </summary>
        public IAdmListItem[] GetItems(int[] itemIDsArg)
        {
            if (itemIDsArg == null) throw new ArgumentNullException(nameof(itemIDsArg));

            IAdmListItem[] result = new IAdmListItem[itemIDsArg.Length];

            lock (items)
            {
                for (var i = 0; i < itemIDsArg.Length; i++)
                {
                    var id = itemIDsArg[i];
                    if (!idToItemMap.TryGetValue(id, out ListItemData value) || value == null)
                        throw new KeyNotFoundException(
                            string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                          AdsiStrings.ErrorItemWithIDNotFoundTemplate,
                                          id));

                    result[i] = value.Item;
                }
            }

            return result;
        }

        /// <summary>
        /// Binds lazily and caches the object in the item data. An item with no path stays unbound,
        /// and null is returned.
        /// </summary>
        public IAdmTop GetDirectoryObject(int itemIdArg)
        {
            ListItemData data = GetItemData(itemIdArg, true);
            if (data.ADObject == null)
            {
                data.BindToAdObject(clientContext, pipelined);
            }

            return data.ADObject;
        }

        [Obsolete("Use the GetDirectoryObject method instead.")]
        public IAdmTop GetADObject(int itemIdArg)
        {
            return GetDirectoryObject(itemIdArg);
        }

        /// <summary>
        /// Unknown IDs and unstyled items give null slots. If no requested item has a style, the
        /// whole result is null rather than an array of nulls. Example: IDs [1, 2] where only 2 has
        /// a style give [null, style]; if neither has a style, the result is null.
        /// </summary>
        public IAdmListItemStyle[] GetItemStyles(int[] itemIDsArg)
        {
            if (itemIDsArg == null) throw new ArgumentNullException(nameof(itemIDsArg));
            if (itemIDsArg.Length == 0) return [];

            IAdmListItemStyle[] result = new IAdmListItemStyle[itemIDsArg.Length];

            var anyStyle = false;
            for (var i = 0; i < itemIDsArg.Length; i++)
            {
                var itemId = itemIDsArg[i];
                IAdmListItemStyle style = GetItemById(itemId)?.Style;

                result[i] = style;
                if (!anyStyle && style != null)
                {
                    anyStyle = true;
                }
            }

            return anyStyle ? result : null;
        }

        /// <summary>
        /// A null ID array means all items, and unknown IDs are skipped. Items are grouped from
        /// cached data under the lock. Items whose type the cache can't tell are then resolved
        /// through GetColumnValues after the lock is released, so those lookups don't run while
        /// holding it.
        /// </summary>
        public IAdmListItemTypeInfo[] GetItemTypes(int[] itemIDsArg)
        {
            ListItemTypesBuilder builder = new();

            lock (items)
            {
                IList<int> toProcess = (IList<int>)itemIDsArg ?? items;
                if (toProcess.Count == 0)
                {
                    return [];
                }

                foreach (var id in toProcess)
                {
                    ListItemData itemData = GetItemDataUnsafe(id, false);
                    if (itemData != null)
                    {
                        builder.Add(itemData);
                    }
                }
            }

            // AD objects need objectClass and adm-DirectoryType, and approval requests need
            // adm-ApprovalState. GetColumnValues also caches the fetched values, so a later call
            // can group these items from the cache.
            if (builder.UnresolvedADObjItemIds != null)
            {
                IAdmSearchResult[] searches = GetColumnValues(builder.UnresolvedADObjItemIds.ToArray(),
                                                              ["objectClass", "adm-DirectoryType"]);

                foreach (IAdmSearchResult search in searches)
                {
                    builder.AddADObject(search);
                }
            }

            if (builder.UnresolvedApprovalsItemIds != null)
            {
                IAdmSearchResult[] searches = GetColumnValues(builder.UnresolvedApprovalsItemIds.ToArray(),
                                                              ["adm-ApprovalState"]);

                foreach (IAdmSearchResult search in searches)
                {
                    builder.AddApprovalRequest(search);
                }
            }

            return builder.GetResult();
        }

        /// <summary>
        /// Builds a completed list holding clones of the chosen items under their original IDs,
        /// each with a new search result built from the cached one. Unknown IDs and repeats are
        /// skipped, and a null array copies every item in order. nextItemId is carried over, so
        /// items added to the copy get IDs above all copied ones.
        /// </summary>
        public IAdmListItems Copy(int[] itemIDsArg)
        {
            AdmListItems result = new(clientContext, pipelined, args);
            lock (items)
            {
                IList<int> toProcess = (IList<int>)itemIDsArg ?? items;

                foreach (var id in toProcess)
                {
                    ListItemData itemData = GetItemDataUnsafe(id, false);
                    if (itemData != null && !result.idToItemMap.ContainsKey(id))
                    {
                        IAdmListItem newItem = AdmListItemBase.Clone(itemData.Item);

                        AdmSearchResult newSearchResult = new(itemData.SearchResult);
                        // Keeps tombstone searching on in the copy when any copied item is
                        // deleted.
                        if (newSearchResult.IsDeleted) result.containsDeletedObjects = true;

                        ListItemData newItemData = new(newItem, newSearchResult);
                        result.idToItemMap.Add(id, newItemData);
                        result.items.Add(id);
                    }
                }

                result.nextItemId = nextItemId;
            }

            result.Completed = true;
            return result;
        }

        public void Remove(int[] itemIDsArg)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes cached values so the next GetColumnValues fetches them again; unknown IDs and
        /// empty names are skipped. adspath clears the cached path, which GetColumnValues then
        /// restores from the GUID search that objectGuid makes possible.
        /// </summary>
        public void ResetColumnValues(int[] itemIDsArg, string[] columnNamesArg)
        {
            if (itemIDsArg == null) throw new ArgumentNullException(nameof(itemIDsArg));
            if (columnNamesArg == null) throw new ArgumentNullException(nameof(columnNamesArg));

            lock (items)
            {
                foreach (var itemId in itemIDsArg)
                {
                    ListItemData item = GetItemDataUnsafe(itemId, false);
                    if (item != null)
                    {
                        foreach (var columnName in columnNamesArg)
                        {
                            if (string.IsNullOrEmpty(columnName)) continue;

                            // objectGuid value cannot be changed
                            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "objectGuid")) continue;

                            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "adspath"))
                                item.SearchResult.AdsPath = null;
                            else item.SearchResult.Remove(columnName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each iterator keeps its own position but pages through the same items under the same
        /// lock, so several readers can walk the list apart from the built-in cursor.
        /// </summary>
        public virtual IAdmListItemIterator CreateIterator()
        {
            return new ListItemIterator(this);
        }

        public void Ping()
        {
        }

        /// <summary>
        /// Advances the built-in cursor by up to pageSizeArg IDs, or by all remaining IDs when
        /// pageSizeArg is zero or less. Returns an empty array when the cursor has caught up with a
        /// list still being generated, and null once a completed list is used up. A stored error is
        /// thrown at the end instead.
        /// </summary>
        public virtual int[] GetNextIDs(int pageSizeArg)
        {
            lock (items)
            {
                var numItemsInPage = GetNextPageItemCount(pageSizeArg, index);
                if (numItemsInPage < 0)
                {
                    return null;
                }

                int[] retval = new int[numItemsInPage];
                for (var i = 0; i < numItemsInPage; i++)
                {
                    var id = items[index++];
                    retval[i] = id;
                }

                return retval;
            }
        }

        /// <summary>
        /// Same paging rules as GetNextIDs, but returns the items rather than their IDs.
        /// </summary>
        public virtual IAdmListItem[] GetNext(int pageSizeArg)
        {
            lock (items)
            {
                var numItemsInPage = GetNextPageItemCount(pageSizeArg, index);
                if (numItemsInPage < 0)
                {
                    return null;
                }

                IAdmListItem[] retval = new IAdmListItem[numItemsInPage];
                for (var i = 0; i < numItemsInPage; i++)
                {
                    IAdmListItem buf = GetItemById(items[index++]);
                    retval[i] = buf;
                }

                return retval;
            }
        }

        /// <summary>
        /// Rewinds only the built-in cursor; iterators are unaffected.
        /// </summary>
        public void Reset()
        {
            lock (items)
            {
                index = 0;
            }
        }

        public IListItemChanges TrackChanges()
        {
            return new ListItemChanges(this, 1000, false);
        }

        #endregion

        #region IListItemChangesTracker members

        /// <summary>
        /// The setter takes the lock so the error is seen together with the abort and completion
        /// flags read by GetNextPageItemCount.
        /// </summary>
        internal Exception Exception
        {
            get => exception;
            set
            {
                lock (items)
                {
                    exception = value;
                }
            }
        }

        #endregion

        #region Add

        public IAdmListItem Add(IAdmSearchResult searchResult, IAdmListItemStyle itemStyle)
        {
            return Add(searchResult, null, itemStyle);
        }

        public IAdmListItem Add(IAdmListItem item, IAdmSearchResult searchResult, IAdmListItemStyle itemStyle)
        {
            return Add(item, searchResult, null, itemStyle);
        }

        /// <summary>
        /// Picks the item class from the result's object type, then adds the item. Returns null
        /// when AddCore rejects the result, for example an AD object result without objectGuid.
        /// </summary>
        public IAdmListItem Add(IAdmSearchResult searchResult,
                                   Hashtable columnValues = null,
                                   IAdmListItemStyle itemStyle = null)
        {
            if (searchResult == null) throw new ArgumentNullException(nameof(searchResult));

            AdmListItemBase newListItem = CreateListItem(searchResult);

            if (!AddCore(newListItem, searchResult, columnValues, itemStyle)) return null;

            return newListItem;
        }

        public IAdmListItem Add(IAdmTop obj, IAdmListItemStyle itemStyle)
        {
            return Add(obj, null, itemStyle);
        }

        /// <summary>
        /// Builds a search result from the object's property cache, so the item can answer column
        /// requests without a search. Entries marked clear or delete are skipped, and values are
        /// converted to search-result form by their ADSI type. objectClass and objectGuid are added
        /// when missing so AddItemToCollection accepts the item. The item is returned whatever
        /// AddCore reports.
        /// </summary>
        public IAdmListItem Add(IAdmTop obj,
                                   Hashtable columnValues = null,
                                   IAdmListItemStyle itemStyle = null)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));

            AdmListItemBase newListItem = CreateListItem(obj);

            IAdmObject admObj = (IAdmObject)obj;

            AdmSearchResult admSearchResult = new(admObj.ObjectInfo.Path);

            IADsPropertyList propertyListMixin = (IADsPropertyList)obj;
            for (var i = 0; i < propertyListMixin.PropertyCount; i++)
            {
                var prop = (IADsPropertyEntry)propertyListMixin.Item(i);

                if (prop.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR
                    || prop.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                {
                    continue;
                }

                AdsType type = AdsType.GetAdsType(prop.ADsType);

                object[] vals = AdsPropertyEntry.ExtractRawValues<object>(prop, false);
                vals = Array.ConvertAll(vals, v => (object)type.PrepareForSearchResult(v));

                admSearchResult.AddEx(prop.Name, prop.ADsType, vals);
            }

            if (!admSearchResult.ContainsProperty("objectClass"))
            {
                admSearchResult.AddEx("objectClass", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ((IADs)admObj).Class);
            }

            if (!admSearchResult.ContainsProperty("objectGuid"))
            {
                admSearchResult.AddEx("objectGuid",
                    ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                    admObj.ObjectInfo.ObjectGuid.ToByteArray());
            }

            AddCore(newListItem, admSearchResult, columnValues, itemStyle);

            return newListItem;
        }

        /// <summary>
        /// Adds an item the caller built. A null search result is allowed and skips the GUID check;
        /// the item data creates an empty one on first access.
        /// </summary>
        public IAdmListItem Add(IAdmListItem item,
                                   IAdmSearchResult searchResult,
                                   Hashtable columnValues = null,
                                   IAdmListItemStyle itemStyle = null)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            AddCore(item, searchResult, columnValues, itemStyle);
            return item;
        }

        /// <summary>
        /// A null searcher adds nothing. objectGuid and objectClass are added to the properties to
        /// load, so results pass the GUID check and get the right item class. Results are added as
        /// they arrive, and the loop ends when the search completes or the list is aborted.
        /// </summary>
        public void Add(DirectorySearcher searcher, IAdmListItemStyle itemStyle = null)
        {
            if (searcher == null) return;

            EnsureRequiredAttributesAdded(searcher);

            var loadedNames = searcher.GetPropertiesToLoad();
            using ISearchResultIterator iter = searcher.ExecuteSearch();
            while (NextSearchResult(iter, loadedNames))
            {
                Add((IAdmSearchResult)iter.Current, null, itemStyle);
            }
        }

        public IAdmListItem Add(IAdmLogRecord logRecord, IAdmListItemStyle itemStyle)
        {
            return Add(logRecord, null, itemStyle);
        }

        public IAdmListItem Add(IAdmLogRecord logRecord,
                                   Hashtable columnValues = null,
                                   IAdmListItemStyle itemStyle = null)
        {
            if (logRecord == null) throw new ArgumentNullException(nameof(logRecord));

            // Log record items get a cached name taken from the record's description.
            IAdmListItem newListItem = new AdmListItemLogRecord(logRecord);

            AdmSearchResult admSearchResult = new();
            admSearchResult.AddEx("name", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, logRecord.Description);

            Add(newListItem, admSearchResult, columnValues, itemStyle);

            return newListItem;
        }

        public IAdmListItem Add(int icon,
                                   string displayName,
                                   string displayType,
                                   IAdmListItemStyle itemStyle)
        {
            return Add(icon, displayName, displayType, null, itemStyle);
        }

        public IAdmListItem Add(int icon,
                                   string displayName,
                                   string displayType,
                                   Hashtable columnValues = null,
                                   IAdmListItemStyle itemStyle = null)
        {
            // Custom items get their name and type from the given strings. An adspath entry in
            // columnValues also becomes the item's path, so GetDirectoryObject can bind it; the
            // column values themselves are stored as well.
            IAdmListItem newListItem = new AdmListItemCustom(icon);

            AdmSearchResult admSearchResult = new();
            admSearchResult.AddEx("name", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, displayName);
            admSearchResult.AddEx("adm-ObjectType", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, displayType);

            if (columnValues != null && columnValues.Contains("adspath"))
            {
                var adsPath = columnValues["adspath"].ToString();
                if (!string.IsNullOrEmpty(adsPath))
                {
                    admSearchResult.AdsPath = new AdsPath(adsPath);
                }
            }

            Add(newListItem, admSearchResult, columnValues, itemStyle);

            return newListItem;
        }

        #endregion Add

        #region Item styles

        public IAdmListItemStyle CreateItemStyle()
        {
            return new AdmListItemStyle();
        }

        /// <summary>
        /// Empty colors map to -1; other colors map to their RGB value with the alpha byte cleared.
        /// </summary>
        public IAdmListItemStyle CreateItemStyle(Color textColor,
                                                 Color backgroundColor,
                                                 ADM_LISTITEMFONTSTYLES_ENUM fontStyle)
        {
            var textColorValue = ConvertColorToInt(textColor);
            var backgroundColorValue = ConvertColorToInt(backgroundColor);
            return new AdmListItemStyle(textColorValue, backgroundColorValue, fontStyle);
        }

        /// <summary>
        /// Null or empty strings map to -1; other strings are parsed by ColorConverter.
        /// </summary>
        public IAdmListItemStyle CreateItemStyle(string textColor,
                                                 string backgroundColor,
                                                 ADM_LISTITEMFONTSTYLES_ENUM fontStyle)
        {
            var textColorValue = ConvertColorFromString(textColor);
            var backgroundColorValue = ConvertColorFromString(backgroundColor);
            return new AdmListItemStyle(textColorValue, backgroundColorValue, fontStyle);
        }

        #endregion Item styles

        #region AddRemove helper methods

        /// <summary>
        /// Overridable hook that every Add overload goes through; the base version inserts
        /// directly.
        /// </summary>
        protected virtual bool AddCore(IAdmListItem item,
            IAdmSearchResult searchResult,
            Hashtable columnValues = null,
            IAdmListItemStyle itemStyle = null)
        {
            return AddItemToCollection(item, searchResult, columnValues, itemStyle);
        }

        /// <summary>
        /// Rejects AD object and approval request results that lack objectGuid: it logs a warning
        /// naming the object's path, or a not-available text, and returns false. An accepted item
        /// gets the next ID, a map entry, optional column values and style, and its place in the
        /// ordering list, all inside one lock, so a reader never sees the map entry without its ID.
        /// </summary>
        protected bool AddItemToCollection(IAdmListItem item,
                                              IAdmSearchResult searchResult,
                                              Hashtable columnValues,
                                              IAdmListItemStyle itemStyle)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            var deleted = false;

            if (searchResult != null)
            {
                if (item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT ||
                    item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST)
                {
                    if (!searchResult.ContainsProperty("objectGuid"))
                    {
                        string adsPath;
                        if (string.IsNullOrEmpty(searchResult.AdsPath))
                        {
                            adsPath = Strings.NotAvailable;
                        }
                        else
                        {
                            adsPath = ObjectNameHelper.GetObjectName(new AdsPath(searchResult.AdsPath),
                                                                     ObjectNameFormattingOptions.IncludeParentPath);
                        }

                        var message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                    AdsiStrings.ErrorSearchResultWithoutGuidTemplate,
                                                    adsPath);

                        AdmExecutionLogEntry entry = new(unchecked((int)0x8000500D),
                                                            MessageType.Warning,
                                                            message,
                                                            null);
                        GenerationLog.Add(entry);

                        return false;
                    }

                    if (item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT && searchResult.IsDeleted)
                    {
                        deleted = true;
                    }

                    if (item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST &&
                        searchResult.ContainsProperty("name"))
                    {
                        //name attributes contains adm-DescriptionOfOperationToApprove attribute only
                        //for approval requests. It will be updated later in GetColumnValues above
                        searchResult.Remove("name");
                    }
                }
            }

            lock (items)
            {
                // Pre-increment: with nextItemId at 0, the first item gets ID 1.
                item.ID = ++nextItemId;
                ListItemData itemData = new(item, searchResult);

                idToItemMap.Add(item.ID, itemData);

                if (columnValues != null)
                {
                    itemData.SetColumnValues(columnValues);
                }

                if (itemStyle != null)
                {
                    ((AdmListItemBase)itemData.Item).Style = itemStyle;
                }

                items.Add(item.ID);

                if (deleted) containsDeletedObjects = true;
            }

            return true;
        }

        /// <summary>
        /// Builds a GUID-based searcher that loads the requested properties plus objectGuid, which
        /// FetchPropertyValuesFromAD needs to match results back to items. A null basePath searches
        /// everywhere. The deleted-objects flag is read under the lock and turns on tombstone
        /// searching.
        /// </summary>
        protected DirectorySearcher CreateSearcherToFetchPropertyValuesFromAD(IList<object> guids,
                                                                              ICollection<string> propertyNames,
                                                                              AdsPath basePath)
        {
            ExceptionHelper.ThrowIfNull(propertyNames, nameof(propertyNames));
            ExceptionHelper.ThrowIfNull(guids, nameof(guids));

            bool tombstone;
            lock (items)
            {
                tombstone = containsDeletedObjects;
            }

            DirectorySearcherBuilder builder = basePath == null
                                                   ? DirectorySearcherBuilder.Everywhere(clientContext,
                                                                                         pipelined)
                                                   : DirectorySearcherBuilder.Default(clientContext,
                                                                                      pipelined,
                                                                                      basePath);

            return builder
                   .Tombstone(tombstone)
                   .AddPropertiesToLoad([.. propertyNames])
                   .AddPropertiesToLoad(["objectGuid"])
                   .SearchResultSourceFactory(new ObjectGuidSearchResultSourceFactory(guids, true))
                   .Build();
        }

        /// <summary>
        /// Overridable; returns every result of the GUID search at once.
        /// </summary>
        protected virtual IList<AdmSearchResult> FetchPropertyValuesFromAD(HashSet<string> propertyNames,
                                                                               List<object> guids)
        {
            using ISearchResultIterator iter = CreateSearcherToFetchPropertyValuesFromAD(guids, propertyNames, null)
                .ExecuteSearch();
            return iter.FetchAll();
        }

        /// <summary>
        /// Reads the searcher's property list case-insensitively and appends only what is missing.
        /// Example: loading [cn, ObjectGUID] adds just objectClass, and a list holding both leaves
        /// the searcher unchanged.
        /// </summary>
        protected void EnsureRequiredAttributesAdded(IAdmDirectorySearcher searcher)
        {
            if (searcher == null) throw new ArgumentNullException(nameof(searcher));

            var loadedProperties = searcher.GetPropertiesToLoad();
            bool guidLoaded = false, objectClassLoaded = false;
            foreach (var propertyToLoad in loadedProperties)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(propertyToLoad, "objectGuid"))
                {
                    guidLoaded = true;
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(propertyToLoad, "objectClass"))
                {
                    objectClassLoaded = true;
                }
            }

            if (!guidLoaded || !objectClassLoaded)
            {
                List<string> builder = new(loadedProperties.Length + 2);
                builder.AddRange(loadedProperties);
                if (!guidLoaded) builder.Add("objectGuid");
                if (!objectClassLoaded) builder.Add("objectClass");
                searcher.SetPropertiesToLoad([.. builder]);
            }
        }

        /// <summary>
        /// Returns null for unknown IDs; the lookup takes the lock.
        /// </summary>
        protected IAdmListItem GetItemById(int id)
        {
            ListItemData itemData = GetItemData(id, false);
            if (itemData == null)
                return null;
            return itemData.Item;
        }

        /// <summary>
        /// A null indexArg means the built-in cursor. Example: 10 items with the index at 7 gives
        /// 3.
        /// </summary>
        protected int GetRemainingItemCount(int? indexArg)
        {
            lock (items)
            {
                return items.Count - (indexArg ?? index);
            }
        }

        /// <summary>
        /// Returns the first objectGuid value, or null when the result, the property or its values
        /// are missing.
        /// </summary>
        protected static byte[] GetObjectGuid(IAdmSearchResult searchResult)
        {
            if (searchResult == null) return null;

            if (!searchResult.ContainsProperty("objectGuid")) return null;

            var propValues = (object[])searchResult.GetPropertyByName("objectGuid").Values;
            if (propValues.Length == 0) return null;

            return (byte[])propValues[0];
        }

        /// <summary>
        /// Polls the iterator until a result arrives, sleeping 1 ms between empty polls, and
        /// returns false when the search completes or the list is aborted. The result found gets
        /// empty values for requested properties it lacks, so later reads find the property with no
        /// values instead of not finding it.
        /// </summary>
        internal bool NextSearchResult(IAdmSearchResultIterator iterator, string[] propertiesToLoad)
        {
            if (iterator == null) return false;

            while (true)
            {
                if (Aborted) return false;

                if (iterator.MoveNext()) break;

                if (iterator.IsSearchCompleted) return false;

                Thread.Sleep(1);
            }

            iterator.Current.AddEmptyValuesForNonExistingProperties(propertiesToLoad, true);
            return true;
        }

        /// <summary>
        /// Async form: it awaits MoveNextAsync with the token instead of sleeping, and keeps the
        /// same abort and completion exits and the same filling of absent properties.
        /// </summary>
        internal async Task<bool> NextSearchResultAsync(ISearchResultIterator iterator,
                                                         string[] propertiesToLoad,
                                                         CancellationToken cancellationToken)
        {
            if (iterator == null) return false;

            while (true)
            {
                if (Aborted) return false;

                if (await iterator.MoveNextAsync(cancellationToken)) break;

                if (iterator.IsSearchCompleted) return false;
            }

            iterator.Current.AddEmptyValuesForNonExistingProperties(propertiesToLoad, true);
            return true;
        }
        #endregion Protected helper methods

        #region Private helper methods

        /// <summary>
        /// Called with the lock held. Returns the page size for a cursor at indexArg: a count when
        /// items are available, 0 when a running list has no new items, and -1 when a completed
        /// list is used up. Example: 10 items, index 7, page size 5 gives 3, and page size 0 also
        /// gives 3. At index 10 it gives 0 while generating, -1 once completed, or throws the
        /// stored error.
        /// </summary>
        private int GetNextPageItemCount(int pageSizeArg, int indexArg)
        {
            var numRemainingItems = items.Count - indexArg;
            if (numRemainingItems < 0)
            {
                throw new InvalidOperationException(Strings.ErrorIndexOutOfArrayBounds);
            }

            if (aborted && exception == null)
            {
                //This is an unlikely situation, since every time the _aborted field is set to true,
                //_exception is always initialized
                exception = new ListItemsGenerationAbortedException();
            }

            if (numRemainingItems == 0)
            {
                //if we reached the end of the list but an exception has occured, throw it
                if (exception is not null)
                    throw exception;

                if (completed)
                {
                    //if we reached the end of the list and the list is completed, return null
                    return -1;
                }

                //reached the end of the list but the generation continues. Will try again
                return 0;
            }

            //calculate how many items we can return:
            //min(remaining_items, page_size) or remaining_items if page_size <= 0
            return pageSizeArg > 0 ? Math.Min(pageSizeArg, numRemainingItems) : numRemainingItems;
        }

        //searches _idToItemMap for the specified item id and returns the _item with that id
        //(along with _searchResult if any). Provides thread safety.
        //it throws KeyNotFoundException if throwIfNotFound == true
        //or returns null if throwIfNotFound == false
        private ListItemData GetItemData(int id, bool throwIfNotFound)
        {
            lock (items)
            {
                return GetItemDataUnsafe(id, throwIfNotFound);
            }
        }

        /// <summary>
        /// No locking here; callers must already hold the lock on items.
        /// </summary>
        private ListItemData GetItemDataUnsafe(int id, bool throwIfNotFound)
        {
            if (!idToItemMap.TryGetValue(id, out ListItemData value) || value == null)
            {
                if (throwIfNotFound)
                    throw new KeyNotFoundException(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                      AdsiStrings.ErrorItemWithIDNotFoundTemplate,
                                      id));
                return null;
            }

            return value;
        }

        #endregion Private helper methods

        #region Event invokers

        /// <summary>
        /// Raises the <see cref="GenerationAborted"/> event.
        /// </summary>
        /// <param name="eventArgs">A <see cref="EventArgs"/>  that contains the event data.</param>
        private void OnGenerationAborted(EventArgs eventArgs)
        {
            if (GenerationAborted != null)
            {
                GenerationAborted(this, eventArgs);
            }
        }

        /// <summary>
        /// Raised by Abort on the calling thread, after the abort flags are set and the lock is
        /// released.
        /// </summary>
        public event EventHandler<EventArgs> GenerationAborted;

        #endregion

        #region Report columns

        /// <summary>
        /// Resolves each custom column's value references once per column ID and reuses the
        /// resolved column for later calls, with resolution warnings going to DataRetrievalLog. The
        /// lock on this cache is separate from the item lock.
        /// </summary>
        private IAdmReportCustomColumn ResolveValueReferencesInCustomColumn(IAdmReportCustomColumn column)
        {
            lock (columnIdToResolvedColumn)
            {
                if (columnIdToResolvedColumn.ContainsKey(column.ID))
                    return columnIdToResolvedColumn[column.ID];

                IAdmReportCustomColumn result = column.ResolveValueReferences(args, out var logMessages);

                if (logMessages != null && logMessages.Length > 0)
                {
                    foreach (var message in logMessages)
                    {
                        AdmExecutionLogEntry entry = new(0x00000001,
                                                            MessageType.Warning,
                                                            message,
                                                            null);
                        DataRetrievalLog.Add(entry);
                    }
                }

                columnIdToResolvedColumn[column.ID] = result;

                return result;
            }
        }

        #endregion

        #region Utilities

        //Verifies that the passed columns collection doesn't contain any duplicates and that all its parts
        //are as expected and paths of all properties are added to the set of ADSI properties passed as params
        //in function's arguments
        private static List<object> GetNormalizedColumnList(
            IEnumerable<object> columns,
            List<string> calculatedProperties,
            HashSet<string> virtualColumns)
        {
            // Clears both out collections first. Names are deduplicated case-insensitively across
            // all kinds, and custom column objects by ID. Example: ["name", "Name", "tokenGroups",
            // col] with col.ID "x" gives ["name", col], with ["tokenGroups"] as calculated. An
            // empty string or a value of another type throws.
            if (columns == null) throw new ArgumentNullException(nameof(columns));
            if (calculatedProperties == null) throw new ArgumentNullException(nameof(calculatedProperties));
            if (virtualColumns == null) throw new ArgumentNullException(nameof(virtualColumns));

            calculatedProperties.Clear();
            virtualColumns.Clear();

            HashSet<string> addedColumns = new(StringComparer.OrdinalIgnoreCase);
            List<object> adsPropertyOrCalculatedPropertyNames = [];

            foreach (var column in columns)
            {
                // A column may be represented by a string that contains its name (either a column identifier or a CN), a
                // special constant, identifier of a user defined report column or a report custom column object

                var adsPropertyName = column as string;
                if (string.IsNullOrEmpty(adsPropertyName))
                {
                    // if it's not a string, it can be a reference to a user defined column
                    if (column is not IAdmReportCustomColumn customColumn)
                    {
                        throw new InvalidOperationException(string.Format(System.Globalization.
                                                                          CultureInfo.CurrentCulture,
                                                                          Resources.ReportStrings.
                                                                              ErrorInvalidReportColumnIdentifierTemplate,
                                                                          column.GetType()));
                    }

                    if (!addedColumns.Contains(customColumn.ID))
                    {
                        addedColumns.Add(customColumn.ID);
                        adsPropertyOrCalculatedPropertyNames.Add(column);
                    }
                }
                else
                {
                    string[] newColumns = null;
                    // A virtual column name is recorded for later calculation and replaced by the
                    // properties it needs. A virtual name that has no column object adds nothing
                    // to load.
                    if (VirtualColumns.Instance.IsVirtualColumn(adsPropertyName))
                    {
                        if (virtualColumns.Contains(adsPropertyName)) // dupe
                            continue;
                        virtualColumns.Add(adsPropertyName);
                        VirtualColumn virtualColumn = VirtualColumns.Instance.GetColumn(adsPropertyName);
                        if (virtualColumn != null)
                            newColumns = virtualColumn.GetPropertiesToLoad();
                    }
                    else
                    {
                        newColumns = [adsPropertyName];
                    }

                    if (newColumns != null && newColumns.Length > 0)
                    {
                        foreach (var newColumn in newColumns)
                        {
                            if (string.IsNullOrEmpty(newColumn)) continue;

                            if (addedColumns.Contains(newColumn))
                            {
                                continue;
                            }

                            addedColumns.Add(newColumn);
                            // Adaxes calculated attributes and the token group attributes go to
                            // the calculated list, to be read per object by binding instead of
                            // through the GUID search.
                            if (AttributeNames.AdaxesCalculatedAttributes.Contains(newColumn)
                                || adCalculatedBaseOnlyAttributes.Contains(newColumn))
                            {
                                calculatedProperties.Add(newColumn);
                            }
                            else
                            {
                                adsPropertyOrCalculatedPropertyNames.Add(newColumn);
                            }
                        }
                    }
                }
            }

            return adsPropertyOrCalculatedPropertyNames;
        }

        /// <summary>
        /// Removes adspath from the properties to load because it is not an attribute, but still
        /// fills it from each result's path. For each missing name and each result, the result's
        /// GUID selects the group of cached and returned results to fill, and results whose GUID
        /// isn't in the map are ignored. A name absent from a result is stored as an empty property
        /// so it isn't searched again.
        /// </summary>
        private void FetchPropertyValuesFromAD(List<object> objectGuidsToSearchInAD,
                                                  HashSet<string> adPropsToFetch,
                                                  Dictionary<byte[], SearchResultList>
                                                      objectGuidToSearchResults)
        {
            HashSet<string> filteredProps = adPropsToFetch;
            if (adPropsToFetch.Contains("adspath"))
            {
                filteredProps = new HashSet<string>(adPropsToFetch, StringComparer.OrdinalIgnoreCase);
                filteredProps.Remove("adspath");
            }

            IEnumerable<IAdmSearchResult> results = FetchPropertyValuesFromAD(filteredProps,
                                                                                 objectGuidsToSearchInAD);

            if (results == null) return;

            foreach (var missingColumn in adPropsToFetch)
            {
                var needsObjectClass =
                    StringComparer.OrdinalIgnoreCase.Equals(missingColumn, "objectClass");
                var needsAdsPath = StringComparer.OrdinalIgnoreCase.Equals(missingColumn,
                                                                              "adspath");

                foreach (IAdmSearchResult admSearchResult in results)
                {
                    byte[] guid = GetObjectGuid(admSearchResult);

                    if (guid != null)
                    {
                        if (objectGuidToSearchResults.ContainsKey(guid))
                        {
                            SearchResultList list = objectGuidToSearchResults[guid];
                            // For adspath, the result's path is copied to every result in the
                            // group, which restores a null cached path.
                            if (needsAdsPath)
                            {
                                AdmSearchResult convertedSearchResult = AdmSearchResult.ToAdmSearchResult(admSearchResult);
                                list.SetAdsPath(convertedSearchResult.AdsPath);
                            }
                            else if (admSearchResult.ContainsProperty(missingColumn))
                            {
                                IAdmSearchResultProperty prop;
                                if (needsObjectClass)
                                {
                                    // objectClass is stored as the single value of the result's
                                    // ObjectType.
                                    prop = new AdmSearchResultProperty("objectClass",
                                                                       ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                                                                       [admSearchResult.ObjectType]);
                                }
                                else
                                {
                                    prop = admSearchResult.GetPropertyByName(missingColumn);
                                }

                                list.AddProperty(prop);
                            }
                            else
                            {
                                //need to record attribute absence in search result
                                //to avoid 'every time query' which decreses the caching efficiency.
                                //Search result will then contain atribute with isntance count == 0
                                //and querying it won't throw com exceptions
                                string[] namesOfNotExistingProps = [missingColumn];
                                list.AddEmptyValuesForNonExistingProperties(namesOfNotExistingProps);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First loads objectClass, through a nested GetColumnValues call, for items that still
        /// lack it. Then, for each GUID group, it binds the item's object if needed; a COM failure
        /// leaves the object unbound. It loads all of the group's calculated properties with one
        /// GetInfoEx call and copies each value into every result of the group. Properties without
        /// a value, or of an unbound object, are stored empty so they aren't requested again.
        /// </summary>
        private void FetchValuesForAdaxesCalculatedProperties(IEnumerable<FetchCalculatedPropertyInfo>
                                                                  fetchInfo,
                                                              IEnumerable<ListItemData> itemsToFetchObjectClass)
        {
            if (itemsToFetchObjectClass != null)
            {
                List<int> needObjectClass = [];
                foreach (ListItemData item in itemsToFetchObjectClass)
                {
                    if (!item.SearchResult.ContainsProperty("objectClass"))
                    {
                        needObjectClass.Add(item.Item.ID);
                    }
                }

                if (needObjectClass.Count > 0)
                {
                    //This enforces an instance count on the attribute ensuring we don't try it again later.
                    GetColumnValues(needObjectClass.ToArray(), [ "objectClass" ]);
                }
            }

            foreach (FetchCalculatedPropertyInfo item in fetchInfo)
            {
                string[] propsToFetch = [
                    .. item.PropertiesToCalculate
                ];

                if (item.Data.ADObject == null)
                {
                    try
                    {
                        item.Data.BindToAdObject(clientContext, pipelined);
                    }
                    catch (COMException)
                    {
                        // Do nothing
                    }
                }

                // GetInfoEx loads all the group's calculated properties into the object's property
                // cache in one request; they are then read one at a time below.
                if (item.Data.ADObject != null)
                {
                    ((IADs)item.Data.ADObject).GetInfoEx(propsToFetch, 0);
                }

                foreach (var adspropName in propsToFetch)
                {
                    object[] val = null;
                    if (item.Data.ADObject != null)
                    {
                        val = AdsiHelper.GetAttributeValues<object>((IADsPropertyList)item.Data.ADObject, adspropName);
                    }

                    AdmSearchResultProperty searchResultProp;
                    if (val != null)
                    {
                        searchResultProp = new AdmSearchResultProperty(adspropName, ADSTYPEENUM.ADSTYPE_UNKNOWN, val);
                    }
                    else
                    {
                        //need to record attribute absence in search result
                        //to avoid 'every time query' which decreses the caching efficiency.
                        //Search result will then contain atribute with isntance count == 0
                        //and querying it won't throw com exceptions
                        searchResultProp = new AdmSearchResultProperty
                        {
                            Name = adspropName,
                            AdsType = ADSTYPEENUM.ADSTYPE_UNKNOWN
                        };
                    }

                    item.SearchResults.AddProperty(searchResultProp);
                }
            }
        }

        /// <summary>
        /// For each column, it resolves references once, asks the generator for the values of all
        /// queued items in one call, and matches values to items by position. Each value is cached
        /// under the column ID in the item's search result, and the same property is added to the
        /// returned result. A column object that doesn't implement the reports interface throws
        /// InvalidCastException.
        /// </summary>
        private void FetchValuesForCustomColumns(Dictionary<IAdmReportCustomColumn, List<ItemDataAndSearchResult>>
                                                     columnToItemData)
        {
            foreach (KeyValuePair<IAdmReportCustomColumn, List<ItemDataAndSearchResult>> customColumn in
                     columnToItemData)
            {
                IAdmReportCustomColumn column = ResolveValueReferencesInCustomColumn(customColumn.Key);

                List<ItemDataAndSearchResult> itemData = customColumn.Value;
                var itemIds = new int[itemData.Count];
                for (var i = 0; i < itemData.Count; i++)
                {
                    itemIds[i] = itemData[i].Data.Item.ID;
                }

                if (column is not IReportCustomColumn reportsColumn)
                {
                    throw new InvalidCastException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                                 Resources.ReportStrings.
                                                                     ErrorCantCastReportCustomColumnTemplate,
                                                                 typeof(IReportCustomColumn)));
                }

                var values = reportsColumn.GenerateValues(itemIds, this, args, false);
                // A generator that returns a different number of values makes the whole call fail
                // rather than pairing values with the wrong items.
                if (values.Length != itemIds.Length)
                    throw new InvalidOperationException();

                for (var i = 0; i < values.Length; i++)
                {
                    ItemDataAndSearchResult itemDataAndSearchResult = itemData[i];
                    var val = values[i];
                    itemDataAndSearchResult.Data.SearchResult.AddEx(
                        column.ID,
                        ADSTYPEENUM.ADSTYPE_UNKNOWN,
                        val);

                    IAdmSearchResultProperty valProperty =
                        itemDataAndSearchResult.Data.SearchResult.GetPropertyByName(column.ID);
                    itemDataAndSearchResult.SearchResult.Add(valProperty);
                }
            }
        }

        /// <summary>
        /// Virtual column names with no registered column are skipped. Each value is computed from
        /// the item's cached search result using the shared lookup context, cached, and added to
        /// the returned result. Items whose cache already holds the column are skipped.
        /// </summary>
        private void FetchValuesForVirtualColumns(
            Dictionary<string, List<ItemDataAndSearchResult>> columnToItemData)
        {
            foreach (KeyValuePair<string, List<ItemDataAndSearchResult>> item in columnToItemData)
            {
                var columnName = item.Key;
                VirtualColumn column = VirtualColumns.Instance.GetColumn(columnName);
                if (column != null)
                {
                    foreach (ItemDataAndSearchResult result in item.Value)
                    {
                        if (!result.Data.SearchResult.ContainsProperty(columnName))
                        {
                            IGetColumnRawValueContext columnValueContext = virtualColumnValueContext;
                            var rawValue = column.GetRawValue(result.Data.SearchResult, columnValueContext);

                            // The ADSI type stored with the value comes from the column's schema
                            // syntax.
                            var adsType = ServiceDirectorySchemaProvider.Schema.GetSyntax(column.Syntax).AdsType.Type;

                            result.Data.SearchResult.AddEx(columnName, adsType, rawValue);

                            IAdmSearchResultProperty prop = result.Data.SearchResult.GetPropertyByName(columnName);
                            result.SearchResult.Add(prop);
                        }
                    }
                }
            }
        }

        #endregion

        #region Static utilities

        #region AddMethods

        private static AdmListItemBase CreateListItem(IAdmSearchResult searchResult)
        {
            return CreateListItem(searchResult.ObjectType);
        }

        private static AdmListItemBase CreateListItem(IAdmTop obj)
        {
            return CreateListItem(((IADs)obj).Class);
        }

        /// <summary>
        /// Only adm-ApprovalRequest, matched case-insensitively, makes an approval request item;
        /// every other type, null included, makes an AD object item.
        /// </summary>
        private static AdmListItemBase CreateListItem(string objectType)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "adm-ApprovalRequest"))
            {
                return new AdmListItemApprovalRequest();
            }

            return new AdmListItemADObject();
        }

        #endregion Add methods

        #region ItemStyle helpers

        private int ConvertColorFromString(string color)
        {
            if (string.IsNullOrEmpty(color))
                return -1;

            colorConverter ??= new ColorConverter();

            var value = colorConverter.ConvertFromString(color);
            if (value != null)
                return ConvertColorToInt((Color)value);

            return -1;
        }

        private static int ConvertColorToInt(Color color)
        {
            if (color.IsEmpty)
                return -1;

            return ZeroAlphaChanel(color.ToArgb());
        }

        /// <summary>
        /// Clears the top byte of the 32-bit ARGB value, which is byte 3 of the buffer on a
        /// little-endian machine. Example: opaque red, 0xFFFF0000, becomes 0x00FF0000.
        /// </summary>
        private static int ZeroAlphaChanel(int color)
        {
            var buffer = BitConverter.GetBytes(color);
            buffer[3] = 0;
            return BitConverter.ToInt32(buffer, 0);
        }

        #endregion ItemStyle helpers

        #region GetValue virtual and calculated helpers

        /// <summary>
        /// Uses the cached description attribute when present, giving empty text when it has no
        /// values. Otherwise it binds the item's object and reads the attribute through
        /// AdsiHelper.GetPipelined with false, defaulting to empty text. GetDirectoryObject throws
        /// for an unknown ID.
        /// </summary>
        private string GetApprovalRequestName(ListItemData data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            if (data.SearchResult.ContainsProperty("adm-DescriptionOfOperationToApprove"))
            {
                var propValues = (Array)data.SearchResult.GetPropertyByName(
                    "adm-DescriptionOfOperationToApprove").Values;
                return propValues.Length == 0 ? string.Empty : (string)propValues.GetValue(0);
            }

            var admTop = GetDirectoryObject(data.Item.ID);
            if (admTop != null)
            {
                admTop = AdsiHelper.GetPipelined(admTop, false);
                return AdsiHelper.GetAttributeValue((IAdmObject)admTop,
                                                    "adm-DescriptionOfOperationToApprove",
                                                    string.Empty,
                                                    false);
            }

            return string.Empty;
        }

        /// <summary>
        /// GetNormalizedColumnList treats these as calculated, so they are read by binding each
        /// object rather than through the GUID search.
        /// </summary>
        private static HashSet<string> adCalculatedBaseOnlyAttributes = new(StringComparer.OrdinalIgnoreCase)
        {
            "tokenGroups",
            "tokenGroupsGlobalAndUniversal",
            "tokenGroupsNoGCAcceptable"
        };

        #endregion GetValue virtual and calculated helpers

        #endregion Static utilities

        #region Nested types

        /// <summary>
        /// Separate cursor over the owner's items. Paging uses the owner's lock and
        /// GetNextPageItemCount, so its pages follow the same rules as the built-in cursor. Reset
        /// changes only this iterator's position.
        /// </summary>
        protected class ListItemIterator : IAdmListItemIterator
        {
            private readonly AdmListItems owner;
            private int index;

            protected AdmListItems Owner => owner;

            protected int Index => index;

            public ListItemIterator(AdmListItems owner)
            {
                this.owner = owner;
            }

            public virtual int[] GetNextIDs(int pageSizeArg)
            {
                lock (owner.items)
                {
                    var numItemsInPage = owner.GetNextPageItemCount(pageSizeArg, index);
                    if (numItemsInPage < 0)
                    {
                        return null;
                    }

                    int[] retval = new int[numItemsInPage];
                    for (var i = 0; i < numItemsInPage; i++)
                    {
                        var id = owner.items[index++];
                        retval[i] = id;
                    }

                    return retval;
                }
            }

            public virtual IAdmListItem[] GetNext(int pageSizeArg)
            {
                lock (owner.items)
                {
                    var numItemsInPage = owner.GetNextPageItemCount(pageSizeArg, index);
                    if (numItemsInPage < 0)
                    {
                        return null;
                    }

                    IAdmListItem[] retval = new IAdmListItem[numItemsInPage];
                    for (var i = 0; i < numItemsInPage; i++)
                    {
                        IAdmListItem buf = owner.GetItemById(owner.items[index++]);
                        retval[i] = buf;
                    }

                    return retval;
                }
            }

            public void Reset()
            {
                index = 0;
            }
        }

        /// <summary>
        /// Pairs an item with its cached search result, which acts as the column-value cache, and
        /// with the directory object bound on demand.
        /// </summary>
        private class ListItemData
        {
            readonly IAdmListItem item;
            IAdmSearchResult searchResult;
            IAdmTop admObject;

            public ListItemData(IAdmListItem item, IAdmSearchResult searchResult)
            {
                this.item = item;
                this.searchResult = searchResult;
            }

            public IAdmListItem Item => item;

            public IAdmSearchResult SearchResult
            {
                // Creates an empty result on first access, so callers never get null, even for
                // items added without one.
                get => searchResult ??= new AdmSearchResult();
            }

            public IAdmTop ADObject => admObject;

            /// <summary>
            /// Each entry replaces any cached value under the column's string identifier; a null or
            /// empty table changes nothing.
            /// </summary>
            public void SetColumnValues(Hashtable columnValues)
            {
                if (columnValues == null || columnValues.Count == 0) return;

                searchResult ??= new AdmSearchResult();

                foreach (DictionaryEntry entry in columnValues)
                {
                    var key = entry.Key;
                    var val = entry.Value;

                    var name = ReportUtils.GetColumnStringIdentifier(key);

                    searchResult.Remove(name);
                    searchResult.AddEx(name, ADSTYPEENUM.ADSTYPE_UNKNOWN, val);
                }
            }

            /// <summary>
            /// Does nothing when already bound or when there is no path. Binding uses a new search
            /// result holding only the path and the non-empty objectClass, objectGuid and
            /// tokenGroups values, so the bound object doesn't receive the other cached columns.
            /// </summary>
            public void BindToAdObject(ClientContext clientContext, bool pipelined)
            {
                if (admObject != null)
                {
                    return;
                }

                if (SearchResult.AdsPath == null)
                {
                    return;
                }

                AdmSearchResult admSearchResult = AdmSearchResult.ToAdmSearchResult(SearchResult);
                AdmSearchResult safeSearchResult = new(admSearchResult.AdsPath);
                foreach (var attributeName in new[]
                {
                    "objectClass",
                    "objectGuid",
                    "tokenGroups"
                                            })
                {
                    if (admSearchResult.ContainsProperty(attributeName))
                    {
                        AdmSearchResultProperty prop = admSearchResult.Properties[attributeName];
                        if (prop.Values.Count > 0)
                        {
                            safeSearchResult.Properties.Add(prop);
                        }
                    }
                }

                admObject = AdmObjectBinder.BindToObject(safeSearchResult, clientContext, pipelined);
            }
        }

        /// <summary>
        /// Holds search results to be filled together, added in pairs of an item's cached result
        /// and its returned result, so one fetched value lands both in the cache and in the reply.
        /// </summary>
        private class SearchResultList
        {
            private readonly List<IAdmSearchResult> results;

            public SearchResultList(IAdmSearchResult result1, IAdmSearchResult result2)
            {
                results = new List<IAdmSearchResult>(2) { result1, result2 };
            }

            public void AddSearchResults(IAdmSearchResult result1, IAdmSearchResult result2)
            {
                results.Add(result1);
                results.Add(result2);
            }

            /// <summary>
            /// Adding a property that a result already holds throws ArgumentException, which is
            /// ignored, so the existing value is kept.
            /// </summary>
            public void AddProperty(IAdmSearchResultProperty prop)
            {
                foreach (IAdmSearchResult result in results)
                {
                    try
                    {
                        result.Add(prop);
                    }
                    catch (ArgumentException)
                    {
                        //Means a duplicate property.
                    }
                }
            }

            /// <summary>
            /// Marks the given names as present with no values in every held result.
            /// </summary>
            public void AddEmptyValuesForNonExistingProperties(string[] propNameArray)
            {
                foreach (IAdmSearchResult result in results)
                {
                    result.AddEmptyValuesForNonExistingProperties(propNameArray, false);
                }
            }

            public void SetAdsPath(AdsPath adsPath)
            {
                foreach (IAdmSearchResult result in results)
                {
                    AdmSearchResult.ToAdmSearchResult(result).AdsPath = adsPath;
                }
            }
        }

        /// <summary>
        /// Links an item's data to the result returned for it, so a computed value can be cached in
        /// the former and copied into the latter.
        /// </summary>
        private class ItemDataAndSearchResult
        {
            private readonly ListItemData data;
            private readonly IAdmSearchResult result;

            public ItemDataAndSearchResult(ListItemData data, IAdmSearchResult result)
            {
                this.data = data;
                this.result = result;
            }

            public ListItemData Data => data;

            public IAdmSearchResult SearchResult => result;
        }

        /// <summary>
        /// One per object GUID in a GetColumnValues call. It holds the first item's data, which is
        /// used for binding, every cached and returned result sharing that GUID, and the
        /// case-insensitive set of calculated properties to read.
        /// </summary>
        private class FetchCalculatedPropertyInfo
        {
            private readonly ListItemData data;
            private readonly SearchResultList searchResults;
            private readonly HashSet<string> propertiesToCalculate = new(StringComparer.OrdinalIgnoreCase);

            public FetchCalculatedPropertyInfo(ListItemData data,
                                               IAdmSearchResult result,
                                               string propToCalculate)
            {
                this.data = data;
                searchResults = new SearchResultList(data.SearchResult, result);
                propertiesToCalculate.Add(propToCalculate);
            }

            public ListItemData Data => data;

            public SearchResultList SearchResults => searchResults;

            public HashSet<string> PropertiesToCalculate => propertiesToCalculate;
        }

        /// <summary>
        /// Counts items by type for GetItemTypes. AD objects are grouped by object class with their
        /// directory types combined. Deleted AD objects, approval requests by state, log records by
        /// operation types, and all other types are counted in itemTypeMap. Items whose cache lacks
        /// the needed attributes are listed as unresolved, for the caller to fetch and feed back.
        /// </summary>
        private class ListItemTypesBuilder
        {
            #region Private fields

            private readonly Dictionary<string, ADObjectTypeInfo> adObjectMap =
                new(StringComparer.OrdinalIgnoreCase);

            private readonly Dictionary<ListItemTypeInfoKey, int> itemTypeMap = [];

            private List<int> unresolvedADObjItemIds;
            private List<int> unresolvedApprovalsItemIds;

            #endregion

            #region Properties

            public List<int> UnresolvedADObjItemIds => unresolvedADObjItemIds;

            public List<int> UnresolvedApprovalsItemIds => unresolvedApprovalsItemIds;

            #endregion

            #region Public methods

            public void Add(ListItemData itemData)
            {
                if (itemData.Item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT)
                {
                    // Deleted objects are counted under a key with no subtype, without needing
                    // objectClass.
                    if (itemData.SearchResult.IsDeleted)
                    {
                        ListItemTypeInfoKey key = new(ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT);
                        IncrementCounter(key);
                    }
                    else if (itemData.SearchResult.ContainsProperty("objectClass") &&
                             itemData.SearchResult.ContainsProperty("adm-DirectoryType"))
                    {
                        AddADObject(itemData.SearchResult);
                    }
                    else
                    {
                        unresolvedADObjItemIds ??= [];
                        unresolvedADObjItemIds.Add(itemData.Item.ID);
                    }
                }
                else if (itemData.Item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST)
                {
                    if (itemData.SearchResult.ContainsProperty("adm-ApprovalState"))
                    {
                        AddApprovalRequest(itemData.SearchResult);
                    }
                    else
                    {
                        unresolvedApprovalsItemIds ??= [];
                        unresolvedApprovalsItemIds.Add(itemData.Item.ID);
                    }
                }
                else if (itemData.Item.Type == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_LOGRECORD)
                {
                    string[] operationTypes =
                        (string[])((IAdmListItemLogRecord)itemData.Item).LogRecord.GetOperationTypes();

                    ListItemTypeInfoKey key = new(itemData.Item.Type, operationTypes);
                    IncrementCounter(key);
                }
                else
                {
                    IncrementCounter(new ListItemTypeInfoKey(itemData.Item.Type));
                }
            }

            /// <summary>
            /// Directory types of objects with the same class are OR-ed together. Example: two user
            /// objects with different directory types give one entry with count 2 and both type
            /// flags set.
            /// </summary>
            public void AddADObject(IAdmSearchResult searchResult)
            {
                var objectClass = searchResult.ObjectType;
                DirectoryTypes directoryType =
                    (DirectoryTypes)searchResult.GetPropertyValue("adm-DirectoryType", 0);

                if (!adObjectMap.TryGetValue(objectClass, out ADObjectTypeInfo typeInfo))
                {
                    typeInfo = new ADObjectTypeInfo();
                    adObjectMap.Add(objectClass, typeInfo);
                }

                typeInfo.Count++;
                typeInfo.DirectoryType |= directoryType;
            }

            public void AddApprovalRequest(IAdmSearchResult searchResult)
            {
                var state = (ADM_APPROVALSTATE_ENUM)searchResult.GetPropertyValue("adm-ApprovalState",
                                                                                  0);

                ListItemTypeInfoKey key = new(ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_APPROVALREQUEST, state);
                IncrementCounter(key);
            }

            /// <summary>
            /// AD object classes come first, then the other keys, and the array size equals the
            /// number of distinct groups. Example: two users, one group and three deleted objects
            /// give three entries.
            /// </summary>
            public IAdmListItemTypeInfo[] GetResult()
            {
                IAdmListItemTypeInfo[] result = new IAdmListItemTypeInfo[adObjectMap.Count + itemTypeMap.Count];
                var i = 0;

                foreach (KeyValuePair<string, ADObjectTypeInfo> pair in adObjectMap)
                {
                    ListItemADObjectSubTypeInfo subType = new()
                    {
                        ObjectClass = pair.Key,
                        DirectoryType = pair.Value.DirectoryType
                    };

                    result[i] = new AdmListItemTypeInfo(pair.Value.Count, ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT, subType);
                    i++;
                }

                foreach (KeyValuePair<ListItemTypeInfoKey, int> pair in itemTypeMap)
                {
                    result[i] = new AdmListItemTypeInfo(pair.Value, pair.Key.ItemType, pair.Key.SubType);
                    i++;
                }

                return result;
            }

            #endregion

            #region Private methods

            private void IncrementCounter(ListItemTypeInfoKey key)
            {
                if (!itemTypeMap.TryGetValue(key, out var count))
                {
                    count = 0;
                }

                count++;
                itemTypeMap[key] = count;
            }

            #endregion

            #region Helpers

            private class ADObjectTypeInfo
            {
                public int Count { get; set; }

                public DirectoryTypes DirectoryType { get; set; }
            }

            /// <summary>
            /// Dictionary key whose equality depends on the item type. AD objects compare string
            /// subtypes case-insensitively, log records compare operation type arrays
            /// case-insensitively in order, and other types, such as approval states, use default
            /// equality. GetHashCode follows each rule so that equal keys hash alike.
            /// </summary>
            private sealed class ListItemTypeInfoKey
            {
                #region Construction and disposal

                public ListItemTypeInfoKey(ADM_LISTITEMTYPE_ENUM itemType, object subType = null)
                {
                    this.itemType = itemType;
                    this.subType = subType;
                }

                #endregion

                #region Public properties and methods

                public override bool Equals(object obj)
                {
                    if (obj == null) return false;
                    if (ReferenceEquals(this, obj)) return true;

                    var other = obj as ListItemTypeInfoKey;
                    if (other == null) return false;

                    return Equals(other);
                }

                public override int GetHashCode()
                {
                    var hashCode = (int)itemType;
                    if (itemType == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT)
                    {
                        var subTypeHashCode = 0;
                        if (subType != null)
                        {
                            subTypeHashCode = StringComparer.OrdinalIgnoreCase.GetHashCode((string)subType);
                        }
                        hashCode = (hashCode * 397) ^ subTypeHashCode;
                        return hashCode;
                    }
                    else if (itemType == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_LOGRECORD)
                    {
                        // The operation types are combined in order, and Equals compares them
                        // position by position, so [A, B] and [B, A] compare as different and form
                        // separate groups.
                        foreach (var type in (string[])(subType ?? Array.Empty<string>()))
                        {
                            hashCode = (hashCode * 397) ^ type.GetHashCode(StringComparison.OrdinalIgnoreCase);
                        }
                        return hashCode;
                    }

                    hashCode = (hashCode * 397) ^ (subType?.GetHashCode() ?? 0);
                    return hashCode;
                }

                #endregion

                #region Public properties

                public ADM_LISTITEMTYPE_ENUM ItemType => itemType;
                public object SubType => subType;

                #endregion

                #region Helpers

                private bool Equals(ListItemTypeInfoKey other)
                {
                    if (itemType != other.itemType) return false;

                    if (itemType == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT)
                    {
                        return StringComparer.OrdinalIgnoreCase.Equals((string)subType, (string)other.subType);
                    }

                    if (itemType == ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_LOGRECORD)
                    {
                        var operations1 = (string[])subType ?? Array.Empty<string>();
                        var operations2 = (string[])other.subType ?? Array.Empty<string>();
                        if (operations1.Length != operations2.Length) return false;

                        for (var i = 0; i < operations1.Length; i++)
                        {
                            if (!StringComparer.OrdinalIgnoreCase.Equals(operations1[i], operations2[i]))
                            {
                                return false;
                            }
                        }
                        return true;
                    }

                    return Equals(subType, other.subType);
                }

                #endregion

                #region Private fields

                private readonly ADM_LISTITEMTYPE_ENUM itemType;
                private readonly object subType;

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Lookup context passed to virtual column calculations. It resolves paths to bindable
        /// objects and caches each lookup, including misses stored as null, so a path that found
        /// nothing returns null without searching again.
        /// </summary>
        private class GetColumnRawValueContext : IGetColumnRawValueContext
        {
            private Dictionary<AdsPath, AdmSearchResult> objCache;

            public IAdmServiceContext ServiceContext => Utils.ServiceContext.Instance;

            public IAdmTop GetObject(AdsPath adsPath)
            {
                ExceptionHelper.ThrowIfNull(adsPath, nameof(adsPath));

                AdmSearchResult searchResult;

                // We must lock here because more then one thread may read the report identifier and the columns at the same time.
                // This must be done since thread concurrency must be protected at the algo level and not at the caller level - if
                // a callers wants to lock -- he can do it himself.
                lock (this)
                {
                    objCache ??= [];

                    // A cached null means an earlier lookup found nothing.
                    if (objCache.TryGetValue(adsPath, out searchResult) && searchResult == null)
                    {
                        return null;
                    }
                }

                // The directory lookup runs outside the lock, so two threads can look up the same
                // path at once; the later write to the cache wins.
                if (searchResult != null)
                {
                    return AdmObjectBinder.BindToObject(searchResult, null, false);
                }

                string[] attrs = [ "objectClass", "objectGuid" ];
                // Looks across forests first, then falls back to a search of the configuration
                // container by path; the first result found is used.
                IList<AdmSearchResult> results = InterForestQueries.FindObjects([ adsPath ], attrs);
                if (results.Count == 0)
                {
                    results = [
                        .. DirectorySearcherBuilder.Default(Backend.BackendInfo.Instance.ConfigurationContainerPath)
                                                   .AddPropertiesToLoad(attrs)
                                                   .Criteria(new Directory.Criteria.Criteria(
                                                                 Directory.Criteria.SimpleCriteriaItem.CreateFromPath(
                                                                     adsPath), "*"))
                                                   .Build()
                    ];
                }

                if (results.Count != 0)
                {
                    searchResult = results[0];
                }

                lock (this)
                {
                    objCache[adsPath] = searchResult;
                }

                if (searchResult != null)
                {
                    return AdmObjectBinder.BindToObject(searchResult, null, false);
                }
                return null;
            }
        }
        #endregion
    }
}
