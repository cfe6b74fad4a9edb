/*
 * Defines how list-view items are selected: the kinds of selection criterion, a selection
 * contract, and per-item type flags for directory objects. A selection changes through Set with a
 * criterion or Toggle with a row anchor, and both of these, like GetStatus, work against an
 * IListViewRowContainer; the remaining calls read or shrink the set of selected item IDs.
 */
using System;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Selection
{
    /// <summary>
    /// Numbered implicitly from 0, so Everything is the default criterion type.
    /// </summary>
    public enum ListViewSelectItemCriterionType
    {
        Everything, 
        SpecificItem, 
        Range,
        Entities,
        ItemFilter,
    }

    public interface IListViewSelection
    {
        ListViewSelectionStatus GetStatus(IListViewRowContainer rowContainer);
        int[] GetAll();
        bool IsEmpty();
        bool Contains(int itemId);
        bool ContainsAny(int[] itemIds);
        void Set(ListViewSelectItemCriterion criterion, IListViewRowContainer rowContainer);
        void Toggle(ListViewAnchor rowAnchor, IListViewRowContainer rowContainer);
        void Clear();
        void Remove(int[] itemIds);
    }


    /// <summary>
    /// Each member is its own bit, so one value can carry several at once; HasEnabledAccount |
    /// HasLockedAccount is 2 | 4 = 6, and None, 0, means no flag.
    /// </summary>
    [Flags]
    public enum DirectoryObjectListItemTypeInfoFlags
    {
        None = 0,
        HasDisabledAccount = 1 << 0,
        HasEnabledAccount = 1 << 1,
        HasLockedAccount = 1 << 2,
        HasOnPremiseMailbox = 1 << 3,
        HasOnPremiseMailEnabledRecipient = 1 << 4,
        HasExchangeOnlineRecipient = 1 << 5,
        HasNotExchangeRecipient = 1 << 6,
        HasPrimaryMembership = 1 << 7,
        HasIndirectMembership = 1 << 8,
        HasDirectMembership = 1 << 9,
        HasOnPremiseSharedMailbox = 1 << 10,
        HasOnPremiseUserOrLinkedMailbox = 1 << 11,
        HasExchangeExternalRecipient = 1 << 12,
    }
}
