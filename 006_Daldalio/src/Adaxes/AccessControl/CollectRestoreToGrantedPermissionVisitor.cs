/*
 * Collects the object types on which access-mask bit 2048 is granted. Unlike the rename visitor,
 * the class is taken from each entry's ObjectType, not its InheritedObjectType.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
	internal class CollectRestoreToGrantedPermissionVisitor : CollectObjectTypeGrantedPermissionVisitor
	{
		public CollectRestoreToGrantedPermissionVisitor(AccessToken accessToken,
														IEnumerable<string> acceptableObjectTypes,
														IServiceDirectorySchema serviceSchema)
			: base(accessToken, acceptableObjectTypes, serviceSchema)
		{}

		protected override bool CanPermissionBeIgnored(RolePermission rolePermission)
		{
			// Entries without bit 2048 are dropped by the base Visit before the role's
			// effectiveness is checked.
			return ((int)rolePermission.AccessMask & 2048) == 0;
		}

		protected override void ProcessAllowRolePermission(RolePermission rolePermission)
		{
			if (((int)rolePermission.AccessMask & 2048) == 2048)
				AddAllowedObjectTypeGuid(rolePermission.ObjectType);
		}
	}
}
