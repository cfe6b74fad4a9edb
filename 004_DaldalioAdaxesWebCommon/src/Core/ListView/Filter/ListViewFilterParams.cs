/*
 * Defines filter choices for list-view items: what an item filter tests, how column filters
 * combine, and per-type restrictions for users, computers and groups. Every restriction enum has
 * Any = 0 and the operator enum has And = 0, so a default value means Any or And.
 */
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Filter
{
    public enum ListViewItemFilterType
    {
        ObjectType = 0, 
        Users      = 1,
        Groups     = 2,
        Computers  = 3,
        Path       = 4,
    }

    public enum ListViewColumnFilterOperator
    {
        And = 0, 
        Or  = 1,
    }

    public enum UsersListViewItemFilterRestriction
    {
        Any               = 0,
        EnabledOnly       = 1,
        DisabledOnly      = 2,
        LockedOutOnly     = 3,
        ExpiredOnly       = 4,
        PasswordExpiredOnly = 5,
    }

    public enum ComputersListViewItemFilterRestriction
    {
        Any                     = 0,
        WorkstationsOrServersOnly       = 1,
        DomainControllersOnly           = 2,
    }

    public enum GroupsListViewItemFilterRestriction
    {
        Any                 = 0,
        DistributionListsOnly       = 1,
        SecurityGroupsOnly          = 2,
    }
}
