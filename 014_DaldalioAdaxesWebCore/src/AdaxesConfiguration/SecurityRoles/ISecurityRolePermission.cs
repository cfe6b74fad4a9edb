/*
 * One permission entry of a security role: the rights granted, its access type, and the GUIDs of
 * the object type and inherited object type it targets.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.ServiceConfiguration.SecurityRoles;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.SecurityRoles
{
	public interface ISecurityRolePermission : IAdaxesConfigurationObject
	{
		SecurityRoleRight[] Rights { get; set; }
		SecurityRoleAccessType AccessType { get; set; }
		Guid ObjectType { get; set; }
		Guid InheritedObjectType { get; set; }
	}
}
