/*
 * Request form of a groups item filter; ToFilter wraps its restriction in a
 * GroupsListViewItemFilter.
 */
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.Dto;

public class ListViewItemFilterGroupsDto : ListViewItemFilterDto
{
    public GroupsListViewItemFilterRestriction Restriction { get; set; }

    public override ListViewItemFilter ToFilter()
    {
        return new GroupsListViewItemFilter(Restriction);
    }
}
