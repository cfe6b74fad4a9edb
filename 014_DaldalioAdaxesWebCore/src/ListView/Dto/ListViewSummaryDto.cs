/*
 * Summary returned for a list view: total item count, item type information and untyped extra
 * data.
 */
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Api;

namespace Daldalio.Adaxes.Web.Core.ListView.Dto;

public class ListViewSummaryDto
{
    public int TotalCount { get; set; }
    public ListItemTypeInfo[] ItemTypes { get; set; }
    public object ExtraData { get; set; }
}
