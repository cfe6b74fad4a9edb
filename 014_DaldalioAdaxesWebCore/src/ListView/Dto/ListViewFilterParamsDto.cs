/*
 * Request shape of list view filtering, which ListViewFilterParams.FromDto turns into item
 * filters, column filters and the column filter operator.
 */
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.ListView.Dto;

public class ListViewFilterParamsDto
{
    public ListViewItemFilterDto[] ItemFilters { get; set; }
    public ListViewColumnFilterOperator ColumnFiltersOperator { get; set; }
    public ListViewColumnFilterDto[] ColumnFilters { get; set; }
}
