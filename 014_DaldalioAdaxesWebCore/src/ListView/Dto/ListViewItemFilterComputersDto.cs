/*
 * Request form of a computers item filter; ToFilter wraps its restriction in a
 * ComputersListViewItemFilter.
 */
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.Dto;

public class ListViewItemFilterComputersDto : ListViewItemFilterDto
{
    public ComputersListViewItemFilterRestriction Restriction { get; set; }

    public override ListViewItemFilter ToFilter()
    {
        return new ComputersListViewItemFilter(Restriction);
    }
}
