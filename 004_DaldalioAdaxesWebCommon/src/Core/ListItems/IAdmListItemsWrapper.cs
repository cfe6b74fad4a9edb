/*
 * Declares an item list addressed by int IDs, plus a factory for custom entities. IDs can be paged
 * with GetNextIDs and restarted with Reset, or taken at once through GetAllItemIDs and GetCount,
 * whose flag asks for an exception while generation is unfinished. Those IDs then select items,
 * their types and their column values. Completed, Aborted and GenerationException report how
 * generation ended.
 */
using System;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;

namespace Daldalio.Adaxes.Web.Common.Core.ListItems
{
    public interface IAdmListItemsWrapper
    {
        bool Completed { get; }
        bool Aborted { get; }
        Exception GenerationException { get; }

        ICustomListItemEntityFactory CustomListItemEntityFactory { get; set; }

        int[] GetAllItemIDs(bool throwIfGenerationNotCompleteArg);

        int[] GetNextIDs(int pageSizeArg);
        void Reset();
        void Abort();
        ListItemValues[] GetColumnValues(int[] itemIDs, object[] columns);
        ListItem[] GetItems(int[] itemIDs);
        int GetCount(bool throwIfGenerationNotComplete);
        ListItemTypeInfo[] GetItemTypes(int[] itemIDs);
        void Remove(int[] itemIDs);
        void ResetColumnValues(int[] itemIDsArg, string[] columnNamesArg);

        AdmListItemsSyncHolder GetRawValue();
        void Ping();
    }

    public interface ICustomListItemEntityFactory
    {
        string[] GetPropertiesToFetch();
        CustomListItemEntity CreateEntity(Interop.Adsi.ListItems.IAdmListItemCustom itemCustom, Interop.Adsi.IAdmSearchResult searchResult);
    }
}
