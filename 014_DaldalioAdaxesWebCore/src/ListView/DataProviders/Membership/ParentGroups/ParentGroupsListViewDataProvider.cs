/*
 * List view data provider for parent groups. It binds the shared membership provider base to
 * FetchParentGroupListItemTask and its context.
 */
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.ParentGroups;

[ServiceRegistration]
public class ParentGroupsListViewDataProvider : MembershipListViewDataProvider<FetchParentGroupListItemTask>
{
    public ParentGroupsListViewDataProvider(MembershipListViewDataProviderCreateParams parameters, ParentGroupsListViewDataProviderContext context)
        : base(parameters, context)
    {
    }
}
