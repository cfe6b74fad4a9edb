/*
 * Holds one fixed permission entry of a role: a rights mask, an allow or deny type, and object
 * type and inherited object type GUIDs. Equals and GetHashCode use all four fields. CompareTo
 * orders deny before allow, entries without type GUIDs before typed ones, and then by the GUIDs
 * and the mask.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using System;
using System.Diagnostics;

namespace Daldalio.Adaxes.AccessControl
{
	internal sealed class RolePermission : IComparable<RolePermission>
	{
		private readonly ADS_RIGHTS_ENUM accessMask;
		private readonly ADM_PERMISSION_TYPE_ENUM accessType;
		private readonly Guid objectType;
		private readonly Guid inheritedObjectType;
		private const int currentLess = -1;
		private const int currentGreater = 1;

		public RolePermission(ADS_RIGHTS_ENUM accessMask, ADM_PERMISSION_TYPE_ENUM accessType,
				Guid objectType, Guid inheritedObjectType)
		{
			this.accessMask = accessMask;
			this.accessType = accessType;
			this.objectType = objectType;
			this.inheritedObjectType = inheritedObjectType;
		}

		/// <summary>
		/// A null other makes this instance greater, so nulls sort first. Deny sorts before allow.
		/// When the types do not settle it, an entry with both GUIDs empty sorts before one with
		/// either GUID set, and the ObjectType, InheritedObjectType and mask decide after that.
		/// Example: a deny entry with empty GUIDs against an allow entry with an ObjectType set
		/// gives -1 at the first check, before any GUID is looked at.
		/// </summary>
		public int CompareTo(RolePermission other)
		{
			if (other == null)
			{
				return currentGreater;
			}

			if (AccessType == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY
				&& other.AccessType == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW)
			{
				return currentLess;
			}
			if (AccessType == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_ALLOW
				&& other.AccessType == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY)
			{
				return currentGreater;
			}

			bool thisHasObjectType = (ObjectType != Guid.Empty || InheritedObjectType != Guid.Empty);
			bool otherHasObjectType = (other.ObjectType != Guid.Empty || other.InheritedObjectType != Guid.Empty);

			if (!thisHasObjectType && otherHasObjectType)
			{
				return currentLess;
			}
			if (thisHasObjectType && !otherHasObjectType)
			{
				return currentGreater;
			}

			int comparing = ObjectType.CompareTo(other.ObjectType);
			if (comparing != 0)
			{
				return comparing;
			}

			comparing = InheritedObjectType.CompareTo(other.InheritedObjectType);
			if (comparing != 0)
			{
				return comparing;
			}

			return AccessMask.CompareTo(other.AccessMask);
		}

		public override int GetHashCode()
		{
			// Combines the same four fields that Equals compares, so equal permissions hash alike.
			// The multiplications wrap on overflow in the default unchecked context.
			return (((int)accessMask * 397 ^ (int)accessType) * 397 ^ objectType.GetHashCode()) * 397 ^
				   inheritedObjectType.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			RolePermission other = obj as RolePermission;
			if (other == null)
			{
				return false;
			}
			return accessMask == other.accessMask && accessType == other.accessType &&
				   objectType.Equals(other.objectType) && inheritedObjectType.Equals(other.inheritedObjectType);
		}

		public ADS_RIGHTS_ENUM AccessMask
		{
			[DebuggerStepThrough]
			get
			{
				return accessMask;
			}
		}

		public ADM_PERMISSION_TYPE_ENUM AccessType
		{
			[DebuggerStepThrough]
			get
			{
				return accessType;
			}
		}

		public Guid ObjectType
		{
			[DebuggerStepThrough]
			get
			{
				return objectType;
			}
		}

		public Guid InheritedObjectType
		{
			[DebuggerStepThrough]
			get
			{
				return inheritedObjectType;
			}
		}
	}
}
