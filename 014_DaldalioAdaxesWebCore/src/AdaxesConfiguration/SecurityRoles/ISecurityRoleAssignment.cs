/*
 * Assigns a role to a trustee identified by SID and domain, scoped by a collection of activity
 * scope items.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles
{
	public interface ISecurityRoleAssignment : IAdaxesConfigurationObject
	{
		IDirectoryObjectCollection ActivityScopeItems { get; }

		Sid TrusteeSid { get; set; }
		string TrusteeDomain { get; set; }
	}
}
