/*
 * Group item filter choices; Any is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	public enum GroupsListViewItemFilterRestriction
	{
		Any,
		DistributionListsOnly,
		SecurityGroupsOnly
	}
}
