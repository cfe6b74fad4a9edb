/*
 * Immutable description of a directory object subtype made of a type code, a type name and a
 * directory type, with value equality so that instances work as set or dictionary keys. The type
 * name is compared with ordinal ignore-case rules, and the hash uses the same comparer, so "User"
 * and "user" are equal and hash alike.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Web.Core.ListItems
{
	/// <summary>
	/// Подтип сущности для типа <see cref="ListItemEntityType.DirectoryObject" />.
	/// </summary>
	public class DirectoryObjectEntitySubtype
	{
		private readonly DirectoryObjectTypeCode objectTypeCode;
		private readonly string objectType;
		private readonly DirectoryTypes directoryType;

		public DirectoryObjectEntitySubtype(DirectoryObjectTypeCode objectTypeCode, string objectType, DirectoryTypes directoryType)
		{
			// An empty or null type name is rejected here, so equality and hashing never see a
			// null name.
			ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

			this.objectTypeCode = objectTypeCode;
			this.objectType = objectType;
			this.directoryType = directoryType;
		}

		public sealed override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// The exact runtime type check means a subclass instance never equals a base instance,
			// even when all fields match.
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((DirectoryObjectEntitySubtype)obj);
		}

		public override int GetHashCode()
		{
			// Unchecked lets the multiply-and-XOR mixing wrap on overflow instead of throwing in a
			// checked build.
			unchecked
			{
				var hashCode = (int)objectTypeCode;
				hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(objectType);
				hashCode = (hashCode * 397) ^ (int)directoryType;
				return hashCode;
			}
		}

		public DirectoryObjectTypeCode ObjectTypeCode
		{
			get
			{
				return objectTypeCode;
			}
		}

		public string ObjectType
		{
			get
			{
				return objectType;
			}
		}

		public DirectoryTypes DirectoryType
		{
			get { return directoryType; }
		}

		/// <summary>
		/// The object overload reaches this only with a non-null value of the same type; a direct
		/// call with null throws.
		/// </summary>
		protected virtual bool Equals(DirectoryObjectEntitySubtype other)
		{
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}

			return objectTypeCode == other.objectTypeCode
				&& StringComparer.OrdinalIgnoreCase.Equals(objectType, other.objectType)
				&& directoryType == other.directoryType;
		}
	}
}
