/*
 * Collects list items of several kinds into one AdmListItems collection and returns the ID
 * assigned to each new item. The collection is either created here from a client context or passed
 * in, so items can be appended to an existing list. Items can come from a single search result, a
 * directory search that is run in full, a log record, an approval request or custom values.
 * Optional column values are turned into a case-insensitive table before they are stored.
 * SetCompleted and SetFailed mark the end of building.
 */
using System;
using System.Collections;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    internal class AdmListItemsBuilder : AdmMarshalByRefObject, IAdmListItemsBuilder
    {
        /// <summary>
        /// The one collection that every Add call appends to and that Result exposes; it is set
        /// once in a constructor and is never null after that.
        /// </summary>
        private readonly AdmListItems result;

        public AdmListItemsBuilder(ClientContext clientContext, bool pipelined)
        {
            if (clientContext == null)
            {
                throw new ArgumentNullException("clientContext");
            }
            // A new, empty collection for the given client context; the pipelined flag is passed
            // on unchanged.
            result = new AdmListItems(clientContext, pipelined, null);
        }

        /// <summary>
        /// Wraps an existing collection, so new items are added after the ones it already holds.
        /// </summary>
        public AdmListItemsBuilder(AdmListItems listItems)
        {
            if (listItems == null)
            {
                throw new ArgumentNullException("listItems");
            }

            result = listItems;
        }

        public IAdmListItems Result => result;

        public int AddDirectoryObjectItem(IAdmSearchResult searchResultArg)
        {
            if (searchResultArg == null)
            {
                throw new ArgumentNullException("searchResultArg");
            }

            // The collection assigns the item's ID, and callers use it to refer to the item later.
            return result.Add(searchResultArg, null).ID;
        }

        public int[] AddSearchResults(object searchArg, IAdmKeyValuePair[] columnValuesArg)
        {
            if (searchArg == null)
            {
                throw new ArgumentNullException("searchArg");
            }

            // Column values stay null when none are given, instead of becoming an empty table.
            Hashtable columnValues = null;
            if (columnValuesArg != null)
            {
                columnValues = ConvertToHashtable(columnValuesArg);
            }

            // The cast throws InvalidCastException when searchArg is not an IAdmDirectorySearcher;
            // no item has been added by then.
            var searcher = (IAdmDirectorySearcher)searchArg;
            IAdmSearchResultIterator iterator = searcher.ExecuteSearch();
            using (iterator)
            {
                // All results are fetched before any is added, and the using block disposes the
                // iterator even if an Add throws. items[i] is the ID for itemInfos[i]; an empty
                // search returns an empty array.
                AdmSearchResult[] itemInfos = iterator.FetchAll();
                var items = new int[itemInfos.Length];
                for (int i = 0; i < itemInfos.Length; ++i)
                {
                    AdmSearchResult itemInfo = itemInfos[i];
                    // Every result from this search is passed the same column values table.
                    IAdmListItem item = result.Add(itemInfo, columnValues, null);
                    items[i] = item.ID;
                }
                return items;
            }
        }

        public int AddLogRecordItem(IAdmLogRecord logRecordArg)
        {
            if (logRecordArg == null)
            {
                throw new ArgumentNullException("logRecordArg");
            }

            return result.Add(logRecordArg, null).ID;
        }

        public int AddApprovalRequestItem(IAdmSearchResult searchResultArg)
        {
            if (searchResultArg == null)
            {
                throw new ArgumentNullException("searchResultArg");
            }

            var item = new AdmListItemApprovalRequest();
            return result.Add(item, searchResultArg, null, null).ID;
        }

        /// <summary>
        /// Nothing is checked here: the icon index, display name, display type and column values go
        /// to the collection as given.
        /// </summary>
        public int AddCustomItem(int iconIndexArg, string displayNameArg, string displayTypeArg, IAdmKeyValuePair[] columnValuesArg)
        {
            Hashtable columnValues = null;
            if (columnValuesArg != null)
            {
                columnValues = ConvertToHashtable(columnValuesArg);
            }

            return result.Add(iconIndexArg, displayNameArg, displayTypeArg, columnValues, null).ID;
        }

        public void SetCompleted()
        {
            result.Completed = true;
        }

        public void SetFailed(Exception exceptionArg)
        {
            if (exceptionArg == null)
            {
                throw new ArgumentNullException("exceptionArg");
            }

            // Records the error on the collection; a null exception is rejected, so a failure is
            // never recorded without one.
            result.Exception = exceptionArg;
        }

        private static Hashtable ConvertToHashtable(IAdmKeyValuePair[] columnValuesArg)
        {
            // Keys are compared without regard to case, so "Name" and "NAME" count as one column.
            // Null pairs and null or empty keys are dropped, and when a key repeats the first pair
            // wins. Example: [(Name, a), (NAME, b), null] gives {Name: a}.
            var columnValues = new Hashtable(columnValuesArg.Length, StringComparer.OrdinalIgnoreCase);
            for(int i = 0; i < columnValuesArg.Length; i++)
            {
                IAdmKeyValuePair prop = columnValuesArg[i];
                if (prop == null || string.IsNullOrEmpty(prop.Key) || columnValues.ContainsKey(prop.Key))
                {
                    continue;
                }
                columnValues.Add(prop.Key, prop.Value);
            }
            return columnValues;
        }
    }
}
