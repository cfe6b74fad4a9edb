/*
 * Request form of a filter over a list of object GUIDs, which ToFilter passes to
 * ForbiddenIdsListViewItemFilter.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.Dto;

public class ListViewItemFilterForbiddenIdsDto : ListViewItemFilterDto
{
    [Required]
    public Guid[] ObjectIds { get; set; }

    public override ListViewItemFilter ToFilter()
    {
        return new ForbiddenIdsListViewItemFilter(ObjectIds);
    }
}
