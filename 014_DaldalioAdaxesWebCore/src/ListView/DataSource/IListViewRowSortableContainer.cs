/*
 * Internal row container sorted by a column adapter in a SortDirection; ReverseSortOrder goes with
 * the CanReverseSortOrder flag.
 */
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Web.Core.ListView.Columns;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
    internal interface IListViewRowSortableContainer : IListViewRowContainer
    {
        IListViewColumnAdapter SortByColumnAdapter { get; }
        SortDirection SortDirection { get; }
        bool CanReverseSortOrder { get; }
        void ReverseSortOrder();
    }
}
