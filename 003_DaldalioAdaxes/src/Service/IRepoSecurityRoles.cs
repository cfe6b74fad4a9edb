using Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles;

namespace Daldalio.Adaxes.Service
{
	/// <summary>
	/// Repository of the security roles of the service configuration; the roles are kept in a tree
	/// of containers.
	/// </summary>
	public interface IRepoSecurityRoles : IRepoTreeConfigObjects<SecurityRoleDto, SecurityRoleConfigDto>
	{
	}
}
