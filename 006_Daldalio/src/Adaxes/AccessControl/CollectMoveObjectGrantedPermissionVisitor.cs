/*
 * Collects the object types on which a move is granted. It uses two access-mask bits. Entries with
 * 1024 are recorded by InheritedObjectType in the move set. Entries with 512 are recorded by
 * ObjectType in the move-to set. The combined result is the intersection of the two sets, where a
 * side allowed for all types leaves the other side unchanged. Visiting stops once that combined
 * result covers every type.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
	internal class CollectMoveObjectGrantedPermissionVisitor : CollectGrantedPermissionVisitor
	{
		public CollectMoveObjectGrantedPermissionVisitor(AccessToken accessToken,
														 IEnumerable<string> acceptableObjectTypes,
														 IServiceDirectorySchema serviceSchema)
			: base(accessToken, acceptableObjectTypes, serviceSchema)
		{}

		protected override bool CanPermissionBeIgnored(RolePermission rolePermission)
		{
			// An entry is kept if it has either bit, because one entry can carry both.
			return ((int)rolePermission.AccessMask
				& (512 | 1024)) == 0;
		}

		protected override void ProcessAllowRolePermission(RolePermission rolePermission)
		{
			if (((int)rolePermission.AccessMask & 1024) == 1024)
				AddMoveObjectRightObjectType(rolePermission.InheritedObjectType);

			if (((int)rolePermission.AccessMask & 512) == 512)
				AddMoveToObjectRightObjectType(rolePermission.ObjectType);
		}

		public AllowedObjectTypesInfo AllowedObjectTypesInfo
		{
			get
			{
				// For example, move allowed for all and move-to allowed for {user, group} gives
				// {user, group}. If neither side is allowed for all, {user, group} ∩ {user} gives
				// {user}.
				if (moveAllowedObjectTypesInfo.AllowedForAll && moveToAllowedObjectTypesInfo.AllowedForAll)
					return new AllowedObjectTypesInfo(true, null);

				if (moveAllowedObjectTypesInfo.AllowedForAll)
					return new AllowedObjectTypesInfo(false, moveToAllowedObjectTypesInfo.AllowedFor);

				if (moveToAllowedObjectTypesInfo.AllowedForAll)
					return new AllowedObjectTypesInfo(false, moveAllowedObjectTypesInfo.AllowedFor);

				// A new set is built so that the intersection does not change the move-to info.
				HashSet<Guid> allowedObjectTypes = new HashSet<Guid>(moveToAllowedObjectTypesInfo.AllowedFor);
				allowedObjectTypes.IntersectWith(moveAllowedObjectTypesInfo.AllowedFor);
				return new AllowedObjectTypesInfo(false, allowedObjectTypes);
			}
		}

		private void AddMoveObjectRightObjectType(Guid objectType)
		{
			// An empty GUID skips the acceptable-type filter and is passed to
			// AllowedObjectTypesInfo as is.
			if (objectType != Guid.Empty && !IsObjectTypeAcceptable(objectType))
				return;

			moveAllowedObjectTypesInfo.AddAllowedObjectTypeGuid(objectType);
			// Only additions to the move set trigger the stop check; move-to additions do not.
			BreakVisitingIfAllTypesAreAllowed();
		}

		private void AddMoveToObjectRightObjectType(Guid objectType)
		{
			if (objectType != Guid.Empty && !IsObjectTypeAcceptable(objectType))
				return;

			moveToAllowedObjectTypesInfo.AddAllowedObjectTypeGuid(objectType);
		}

		private void BreakVisitingIfAllTypesAreAllowed()
		{
			AllowedObjectTypesInfo allowedInfo = this.AllowedObjectTypesInfo;
			if (allowedInfo.AllowedForAll)
			{
				BreakVisiting();
				return;
			}

			// Compares the number of allowed GUIDs with the number of acceptable type names. When
			// they are equal, visiting stops.
			if (AcceptableObjectTypes != null
				&& allowedInfo.AllowedFor.Count == AcceptableObjectTypes.Count)
			{
				BreakVisiting();
			}
		}

		private readonly AllowedObjectTypesInfo moveAllowedObjectTypesInfo = new AllowedObjectTypesInfo();
		private readonly AllowedObjectTypesInfo moveToAllowedObjectTypesInfo = new AllowedObjectTypesInfo();
	}
}
