/*
 * A security role configuration object with an enabled switch and collections of its permissions,
 * assignments and parent roles.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles
{
	public interface ISecurityRole : IAdaxesConfigurationObject
	{
		bool Enabled { get; set; }

		IDirectoryObjectCollection Permissions { get; }
		IDirectoryObjectCollection Assignments { get; }
		IDirectoryObjectCollection ParentRoles { get; }
	}
}
