/*
 * User item filter choices; Any is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Filter
{
	public enum UsersListViewItemFilterRestriction
	{
		Any,
		EnabledOnly,
		DisabledOnly,
		LockedOutOnly,
		ExpiredOnly,
		PasswordExpiredOnly
	}
}
