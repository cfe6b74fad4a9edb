/*
 * Whether a security role entry allows (0) or denies (1).
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles
{
	public enum SecurityRoleAccessType
	{
		Allow = 0,
		Deny = 1
	}
}
