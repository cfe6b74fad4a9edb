/*
 * Accepts a role only when it is not disabled.
 */
namespace Daldalio.Adaxes.AccessControl
{
	internal sealed class DisabledRoleFilter : RoleFilter
	{
		public override bool IsRoleAppropriate(Role role)
		{
			return !role.Disabled;
		}
	}
}
