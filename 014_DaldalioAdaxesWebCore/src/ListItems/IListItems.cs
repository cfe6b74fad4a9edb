/*
 * Contract for a generated list of items addressed by integer IDs. It extends the paging iterator
 * and adds completion, abort and generation-exception status, bulk reads of values, items and
 * types by ID, copying a subset into a new IListItems, change tracking, and creation of separate
 * iterators.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search;


namespace Daldalio.Adaxes.Web.Core.ListItems
{
	public interface IListItems : IListItemIterator
	{
		bool Completed { get; }
		bool Aborted { get; }
		Exception GenerationException { get; }
		int[] GetAllItemIDs(bool throwIfGenerationNotCompleteArg);
		void Abort();
		IListItemValues[] GetColumnValues(int[] itemIDs, object[] columns);
		ListItem[] GetItems(int[] itemIDs, GetListItemsOptions options);
		int GetCount(bool throwIfGenerationNotComplete);
		ListItemTypeInfo[] GetItemTypes(int[] itemIDs);
		void ResetColumnValues(int[] itemIDsArg, bool resetItemEntities, string[] columnNamesArg);
		IListItems Copy(int[] itemIDs);
		IListItemChanges TrackChanges();
		IListItemIterator CreateIterator();
		void Ping();
	}
}
