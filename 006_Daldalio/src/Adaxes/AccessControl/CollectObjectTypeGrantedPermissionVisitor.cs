/*
 * Two visitors collect object class GUIDs from granted permissions, one for creating objects and
 * one for deleting them. Each visitor skips permissions lacking its access bits and passes the
 * relevant class GUID to AddAllowedObjectTypeGuid, which comes from the shared base.
 */
using RolePermissionAccessMask = Daldalio.Adaxes.Interop.Adsi.AccessControl.ADS_RIGHTS_ENUM;

namespace Daldalio.Adaxes.AccessControl;

internal class CollectCreateObjectGrantedPermissionVisitor : CollectObjectTypeGrantedPermissionVisitor
{
	public CollectCreateObjectGrantedPermissionVisitor(
		AccessToken accessToken,
		System.Collections.Generic.IEnumerable<string> acceptableObjectTypes,
		Directory.Schema.IServiceDirectorySchema serviceSchema
	) : base(accessToken, acceptableObjectTypes, serviceSchema)
	{
	}

	protected override bool CanPermissionBeIgnored(RolePermission rolePermission)
	{
		return !rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DS_CREATE_CHILD);
	}

	protected override void ProcessAllowRolePermission(RolePermission rolePermission)
	{
		// For create-child, ObjectType names the child class that may be created, so that GUID is
		// recorded.
		if (((int) rolePermission.AccessMask & (int) RolePermissionAccessMask.ADS_RIGHT_DS_CREATE_CHILD) == (int) RolePermissionAccessMask.ADS_RIGHT_DS_CREATE_CHILD)
		{
			AddAllowedObjectTypeGuid(rolePermission.ObjectType);
		}
	}
}

internal class CollectDeleteObjectGrantedPermissionVisitor : CollectObjectTypeGrantedPermissionVisitor
{
	public CollectDeleteObjectGrantedPermissionVisitor(
		AccessToken accessToken,
		System.Collections.Generic.IEnumerable<string> acceptableObjectTypes,
		Directory.Schema.IServiceDirectorySchema serviceSchema
	) : base(accessToken, acceptableObjectTypes, serviceSchema)
	{
	}

	protected override bool CanPermissionBeIgnored(RolePermission rolePermission)
	{
		return !rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DELETE)
			&& !rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DS_DELETE_TREE)
			&& !rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DS_DELETE_CHILD);
	}

	/// <summary>
	/// Delete or delete-tree on an object records the class the permission applies to, that is
	/// InheritedObjectType. Delete-child records the child class in ObjectType. A permission
	/// carrying both kinds of bits records both GUIDs.
	/// </summary>
	protected override void ProcessAllowRolePermission(RolePermission rolePermission)
	{
		if (rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DELETE)
			|| rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DS_DELETE_TREE))
		{
			AddAllowedObjectTypeGuid(rolePermission.InheritedObjectType);
		}

		if (rolePermission.AccessMask.HasFlag(RolePermissionAccessMask.ADS_RIGHT_DS_DELETE_CHILD))
		{
			AddAllowedObjectTypeGuid(rolePermission.ObjectType);
		}
	}
}
