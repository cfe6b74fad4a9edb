/*
 * Context for the parent groups provider, binding the membership context base to
 * FetchParentGroupListItemTask.
 */
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.ParentGroups;

[ServiceRegistration]
public class ParentGroupsListViewDataProviderContext : MembershipListViewDataProviderContext<FetchParentGroupListItemTask>
{
    public ParentGroupsListViewDataProviderContext() : base()
    {
    }
}
