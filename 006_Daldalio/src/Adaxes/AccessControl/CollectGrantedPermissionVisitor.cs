/*
 * Base for visitors that walk roles and collect what they grant to one access token. Visit skips
 * disabled roles, roles without permissions, deny entries and entries the subclass marks as
 * ignorable. It checks IsEffectiveFor only when some entry is left, then hands each kept entry to
 * ProcessAllowRolePermission. The acceptable object type names are turned into schema GUIDs once,
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;

namespace Daldalio.Adaxes.AccessControl
{
	internal abstract class CollectGrantedPermissionVisitor : RoleVisitor
	{
		protected CollectGrantedPermissionVisitor(AccessToken accessToken,
												  IEnumerable<string> acceptableObjectTypes,
												  IServiceDirectorySchema serviceSchema)
		{
			this.serviceSchema = serviceSchema;
			this.accessToken = accessToken;
			// When acceptableObjectTypes is null, both sets stay null and IsObjectTypeAcceptable
			// accepts every GUID.
			if (acceptableObjectTypes != null)
			{
				this.acceptableObjectTypes = new HashSet<string>(
					acceptableObjectTypes, StringComparer.OrdinalIgnoreCase);
				// Names the schema does not resolve are left out of the GUID set but stay in the
				// name set, so the two counts can differ.
				acceptableObjectTypeGuids = ConvertObjectTypesToGuids(
					this.acceptableObjectTypes, serviceSchema);
			}
		}

		public override void Visit(Role role)
		{
			if (role.Disabled)
				return;

			if (role.Permissions.Count == 0)
				return;

			// Kept entries are gathered first, so the role's effectiveness is checked only when
			// there is something to process.
			var permissions = new List<RolePermission>(role.Permissions.Count);
			foreach (RolePermission rolePermission in role.Permissions)
			{
				// Deny entries are never processed; these visitors collect grants only.
				if (rolePermission.AccessType != ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY
					&& !CanPermissionBeIgnored(rolePermission))
				{
					permissions.Add(rolePermission);
				}
			}

			if (permissions.Count == 0)
				return;

			if (!role.IsEffectiveFor(accessToken))
				return;

			foreach (RolePermission rolePermission in permissions)
			{
				ProcessAllowRolePermission(rolePermission);
			}
		}

		protected abstract bool CanPermissionBeIgnored(RolePermission rolePermission);
		protected abstract void ProcessAllowRolePermission(RolePermission rolePermission);

		protected HashSet<string> AcceptableObjectTypes { get => acceptableObjectTypes; }

		public IServiceDirectorySchema ServiceSchema { get => serviceSchema; }

		protected bool IsObjectTypeAcceptable(Guid objectTypeGuid)
		{
			if (acceptableObjectTypeGuids == null)
				return true;

			return acceptableObjectTypeGuids.Contains(objectTypeGuid);
		}

		private static HashSet<Guid> ConvertObjectTypesToGuids(
			HashSet<string> objectTypeNames, IServiceDirectorySchema serviceSchema)
		{
			var itemsGuids = new HashSet<Guid>();
			foreach (string name in objectTypeNames)
			{
				// Unknown class names are skipped rather than failing construction.
				ObjectClass objectClass = serviceSchema.TryGetObjectClass(name);
				if (objectClass != null)
					itemsGuids.Add(objectClass.Guid);
			}

			return itemsGuids;
		}

		private readonly AccessToken accessToken;
		private readonly HashSet<string> acceptableObjectTypes;
		private readonly HashSet<Guid> acceptableObjectTypeGuids;
		private readonly IServiceDirectorySchema serviceSchema;
	}
}
