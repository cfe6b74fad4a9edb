/*
 * List view data provider for group members. It binds the shared membership provider base to
 * FetchGroupMemberListItemTask and its context.
 */
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.GroupMembers;

[ServiceRegistration]
public class GroupMembersListViewDataProvider : MembershipListViewDataProvider<FetchGroupMemberListItemTask>
{
    public GroupMembersListViewDataProvider(MembershipListViewDataProviderCreateParams parameters, GroupMembersListViewDataProviderContext context) : base(parameters, context)
    {
    }
}
