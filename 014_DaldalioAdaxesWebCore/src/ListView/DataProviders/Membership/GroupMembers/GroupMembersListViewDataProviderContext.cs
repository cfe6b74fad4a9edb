/*
 * Context for the group members provider, binding the membership context base to
 * FetchGroupMemberListItemTask.
 */
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.GroupMembers;

[ServiceRegistration]
public class GroupMembersListViewDataProviderContext : MembershipListViewDataProviderContext<FetchGroupMemberListItemTask>
{
    public GroupMembersListViewDataProviderContext() : base()
    {
    }
}
