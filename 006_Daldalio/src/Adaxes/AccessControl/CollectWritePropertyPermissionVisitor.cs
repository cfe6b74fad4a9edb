/*
 * Collects which properties the visited roles let the token write, from allow entries with the
 * write-property bit. Each entry falls into one of four cases, depending on whether its ObjectType
 * (the property) and InheritedObjectType (the class) are empty. The results go into one
 * AllowedPropertiesInfo that the caller reads after the visit.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
	internal class CollectWritePropertyPermissionVisitor : CollectGrantedPermissionVisitor
	{
		/// <summary>The access mask bit (ADS_RIGHT_DS_WRITE_PROP) that the permissions this visitor collects carry.</summary>
		private const int WritePropertyAccessMask = 0x20;

		public CollectWritePropertyPermissionVisitor(AccessToken accessToken
													 , IEnumerable<string> acceptableObjectTypes
													 , IServiceDirectorySchema serviceSchema)
			: base(accessToken, acceptableObjectTypes, serviceSchema)
		{
			// Set here and not at the field declaration, because a field initializer cannot read
			// the ServiceSchema property.
			allowedPropertiesInfo = new AllowedPropertiesInfo(ServiceSchema);
		}

		protected override bool CanPermissionBeIgnored(RolePermission rolePermission)
		{
			return ((int)rolePermission.AccessMask & WritePropertyAccessMask) == 0;
		}

		protected override void ProcessAllowRolePermission(RolePermission rolePermission)
		{
			if (((int)rolePermission.AccessMask & WritePropertyAccessMask)
				!= WritePropertyAccessMask)
			{
				return;
			}

			// Entries scoped to a class outside the acceptable types are dropped; unscoped entries
			// apply to every class and are kept.
			if (rolePermission.InheritedObjectType != Guid.Empty
				&& !IsObjectTypeAcceptable(rolePermission.InheritedObjectType))
			{
				return;
			}

			if (rolePermission.ObjectType == Guid.Empty)
			{
				if (rolePermission.InheritedObjectType == Guid.Empty)
				{
					// All properties on all classes is the widest possible grant, so visiting
					// stops.
					allowedPropertiesInfo.SetAllAreAllowed();
					BreakVisiting();
				}
				else
					allowedPropertiesInfo.SetAllAreAllowedForObjectType(rolePermission.InheritedObjectType);
			}
			else
			{
				// A specific property: recorded for every class when unscoped, else only for the
				// inherited class.
				if (rolePermission.InheritedObjectType == Guid.Empty)
				{
					allowedPropertiesInfo.AddAllowedProperty(rolePermission.ObjectType);
				}
				else
				{
					allowedPropertiesInfo.AddAllowedPropertyForObjectType(
						rolePermission.ObjectType,
						rolePermission.InheritedObjectType);
				}
			}
		}

		public AllowedPropertiesInfo AllowedPropertiesInfo { get => allowedPropertiesInfo; }

		private readonly AllowedPropertiesInfo allowedPropertiesInfo;
	}
}
