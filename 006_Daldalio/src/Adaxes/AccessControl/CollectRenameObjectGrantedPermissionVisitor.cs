/*
 * Collects the object types on which renaming is granted. Only entries with access-mask bit 32
 * count, and only if they cover all properties or the name attribute. Each such entry's
 * InheritedObjectType, the class it applies to, is recorded through the base class.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
	internal class CollectRenameObjectGrantedPermissionVisitor : CollectObjectTypeGrantedPermissionVisitor
	{
		public CollectRenameObjectGrantedPermissionVisitor(AccessToken accessToken,
														   IEnumerable<string> acceptableObjectTypes,
														   IServiceDirectorySchema serviceSchema)
			: base(accessToken, acceptableObjectTypes, serviceSchema)
		{
			// well-known schema GUID of the 'name' attribute
			nameAttributeGuid = new Guid("bf967a0e-0de6-11d0-a285-00aa003049e2");
		}

		protected override bool CanPermissionBeIgnored(RolePermission rolePermission)
		{
			return ((int)rolePermission.AccessMask & 32) == 0;
		}

		protected override void ProcessAllowRolePermission(RolePermission rolePermission)
		{
			if (((int)rolePermission.AccessMask & 32) == 32)
			{
				// An empty ObjectType covers every property, which includes name.
				if (rolePermission.ObjectType == Guid.Empty || rolePermission.ObjectType == nameAttributeGuid)
				{
					// An empty inherited object type passes unfiltered to the base class.
					AddAllowedObjectTypeGuid(rolePermission.InheritedObjectType);
				}
			}
		}

		private readonly Guid nameAttributeGuid;
	}
}
