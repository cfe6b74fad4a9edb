/*
 * Defines the ordering and equality used for ADSI access control entries and lists. Entry
 * comparison walks a fixed chain of keys and stops at the first difference: inheritance, ACE type
 * group, trustee, access mask, ACE flags, ACE type, flags, object type, inherited object type.
 * Entries are equal when that comparison returns zero. List equality compares entries pairwise in
 * enumeration order using the entry comparer. Both comparers are reached through a static
 * Instance, since their constructors are private.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Provides methods to compare and determine equality of <see cref="IADsAccessControlEntry"/> instances.
	/// </summary>
	public class AdsAccessControlEntryComparer : EqualityComparer<IADsAccessControlEntry>, IComparer, IComparer<IADsAccessControlEntry>
	{
		private static readonly AdsAccessControlEntryComparer instance = new AdsAccessControlEntryComparer();
		private const int xLessY = -1;
		private const int xEqualY = 0;
		private const int xGreaterY = 1;

		private AdsAccessControlEntryComparer()
		{
		}

		public int Compare(IADsAccessControlEntry x, IADsAccessControlEntry y)
		{
			if (x == null)
			{
				// Null sorts before any entry, and two nulls are equal.
				return y == null ? 0 : xLessY;
			}
			if (y == null)
			{
				return xGreaterY;
			}

			// Explicit entries come before inherited ones, whatever else they hold.
			bool isXInherited = (x.AceFlags & ADS_ACEFLAG_ENUM.ADS_ACEFLAG_INHERITED_ACE) != 0;
			bool isYInherited = (y.AceFlags & ADS_ACEFLAG_ENUM.ADS_ACEFLAG_INHERITED_ACE) != 0;
			if (!isXInherited && isYInherited)
			{
				return xLessY;
			}
			if (isXInherited && !isYInherited)
			{
				return xGreaterY;
			}

			// Within one inheritance group, the type weight puts denied before allowed and, within
			// each, non-object before object. Example: an explicit denied entry for trustee B
			// sorts ahead of an explicit allowed entry for trustee A, because weight 1 beats 3
			// before trustees are looked at.
			int xAceTypeWeight = GetAceTypeWeight(x.AceType);
			int yAceTypeWeight = GetAceTypeWeight(y.AceType);
			if (xAceTypeWeight > yAceTypeWeight)
			{
				return xGreaterY;
			}
			if (xAceTypeWeight < yAceTypeWeight)
			{
				return xLessY;
			}

			// Trustees compare ordinally ignoring case, and String.Compare places a null trustee
			// before any string.
			int trusteeComparisonResult = String.Compare(x.Trustee, y.Trustee, StringComparison.OrdinalIgnoreCase);
			if (trusteeComparisonResult > 0)
			{
				return xGreaterY;
			}
			if (trusteeComparisonResult < 0)
			{
				return xLessY;
			}

			// The remaining fields break ties numerically. Compare returns zero only when every
			// field matches, with strings matched case-insensitively and GUID strings matched by
			// value.
			if (x.AccessMask > y.AccessMask)
			{
				return xGreaterY;
			}
			if (x.AccessMask < y.AccessMask)
			{
				return xLessY;
			}

			if (x.AceFlags > y.AceFlags)
			{
				return xGreaterY;
			}
			if (x.AceFlags < y.AceFlags)
			{
				return xLessY;
			}

			if (x.AceType > y.AceType)
			{
				return xGreaterY;
			}
			if (x.AceType < y.AceType)
			{
				return xLessY;
			}

			if (x.Flags > y.Flags)
			{
				return xGreaterY;
			}
			if (x.Flags < y.Flags)
			{
				return xLessY;
			}

			int objectTypeComparisonResult = CompareStringsAsGuids(x.ObjectType, y.ObjectType);
			if (objectTypeComparisonResult > 0)
			{
				return xGreaterY;
			}
			if (objectTypeComparisonResult < 0)
			{
				return xLessY;
			}

			int inheritedObjectTypeComparisonResult = CompareStringsAsGuids(x.InheritedObjectType, y.InheritedObjectType);
			if (inheritedObjectTypeComparisonResult > 0)
			{
				return xGreaterY;
			}
			if (inheritedObjectTypeComparisonResult < 0)
			{
				return xLessY;
			}

			return xEqualY;
		}

		/// <summary>
		/// Untyped overload for IComparer callers such as ArrayList.Sort. Nulls are allowed and
		/// sort first, but a non-null object that is not an entry throws ArgumentException.
		/// </summary>
		public int Compare(object x, object y)
		{
			IADsAccessControlEntry adsX = x as IADsAccessControlEntry;
			IADsAccessControlEntry adsY = y as IADsAccessControlEntry;
			if (adsX == null && x != null)
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(
						Strings.ErrorObjectNotImplementInterfaceTemplate,
						typeof(IADsAccessControlEntry).FullName),
					"x");
			}

			if (adsY == null && y != null)
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(
						Strings.ErrorObjectNotImplementInterfaceTemplate,
						typeof(IADsAccessControlEntry).FullName),
					"y");
			}

			return Compare(adsX, adsY);
		}

		/// <summary>
		/// Returns the default instance of <see cref="AdsAccessControlEntryComparer"/>.
		/// </summary>
		public static AdsAccessControlEntryComparer Instance
		{
			get { return instance; }
		}

		public override bool Equals(IADsAccessControlEntry x, IADsAccessControlEntry y)
		{
			// Entries are equal exactly when Compare returns zero, so equality covers all seven
			// fields.
			return Compare(x, y) == xEqualY;
		}

		public override int GetHashCode(IADsAccessControlEntry obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			// XOR of all field hashes. GUID strings hash by parsed value, so braced and unbraced
			// spellings of one GUID hash alike; a null entry throws instead of hashing to zero.
			return obj.AccessMask.GetHashCode() ^
				obj.AceFlags.GetHashCode() ^
				obj.AceType.GetHashCode() ^
				obj.Flags.GetHashCode() ^
				GetStringHashCodeAsGuid(obj.ObjectType) ^
				GetStringHashCodeAsGuid(obj.InheritedObjectType) ^
				(obj.Trustee == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.Trustee));
		}

		private static int CompareStringsAsGuids(string x, string y)
		{
			// When both strings are non-empty and parse as GUIDs, they compare by GUID value.
			// Otherwise, or when either parse fails, they compare as ordinal ignore-case text.
			// Example: a GUID written with braces equals the same GUID without them, while null
			// and empty strings fall back to text comparison, where null sorts first.
			if (!String.IsNullOrEmpty(x) && !String.IsNullOrEmpty(y))
			{
				try
				{
					Guid guidX = new Guid(x);
					Guid guidY = new Guid(y);
					return guidX.CompareTo(guidY);
				}
				catch (FormatException)
				{
				}
				catch (OverflowException)
				{
				}
			}

			return String.Compare(x, y, StringComparison.OrdinalIgnoreCase);
		}

		private static int GetStringHashCodeAsGuid(string str)
		{
			// Null hashes to 0. Text that parses as a GUID hashes by its value; anything else,
			// including an empty string, falls back to a case-insensitive string hash.
			if (str == null)
			{
				return 0;
			}

			try
			{
				Guid guid = new Guid(str);
				return guid.GetHashCode();
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}

			return StringComparer.InvariantCultureIgnoreCase.GetHashCode(str);
		}

		private static int GetAceTypeWeight(ADS_ACETYPE_ENUM aceType)
		{
			// Lower weight sorts earlier: denied 1, denied object 2, allowed 3, allowed object 4.
			// Callback variants share the weight of their base type, and every other type, such as
			// audit, gets 5.
			if (aceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_OBJECT ||
				aceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK_OBJECT)
			{
				return 4;
			}

			if (aceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED ||
				aceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK)
			{
				return 3;
			}

			if (aceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_OBJECT ||
				aceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_CALLBACK_OBJECT)
			{
				return 2;
			}

			if (aceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED ||
				aceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_CALLBACK)
			{
				return 1;
			}

			return 5;
		}
	}

	/// <summary>
	/// Provides methods to determine equality of <see cref="IADsAccessControlList"/> instances.
	/// </summary>
	public class AdsAccessControlListEqualityComparer : EqualityComparer<IADsAccessControlList>
	{
		static readonly AdsAccessControlListEqualityComparer instance = new AdsAccessControlListEqualityComparer();

		private AdsAccessControlListEqualityComparer()
		{
		}

		/// <summary>
		/// Returns the default instance of <see cref="AdsAccessControlListEqualityComparer"/>.
		/// </summary>
		public static AdsAccessControlListEqualityComparer Instance
		{
			get { return instance; }
		}

		public override bool Equals(IADsAccessControlList x, IADsAccessControlList y)
		{
			// Lists are equal when both are null, or when count, revision and each entry in
			// enumeration order match; the same entries in another order are unequal.
			if (x == null)
			{
				return y == null;
			}

			if (y == null)
			{
				return x == null;
			}

			if (x.AceCount != y.AceCount ||
				x.AclRevision != y.AclRevision)
			{
				return false;
			}

			// AceCount can differ from the number of entries actually enumerated, so this loop
			// still requires both enumerators to run out at the same step.
			IEnumerator xEnumerator = x.GetEnumerator();
			IEnumerator yEnumerator = y.GetEnumerator();
			while (true)
			{
				bool xMoved = xEnumerator.MoveNext();
				bool yMoved = yEnumerator.MoveNext();

				if (!xMoved || !yMoved)
				{
					return !xMoved && !yMoved;
				}

				if (!AdsAccessControlEntryComparer.Instance.Equals(xEnumerator.Current as IADsAccessControlEntry,
					yEnumerator.Current as IADsAccessControlEntry))
				{
					return false;
				}
			}
		}

		public override int GetHashCode(IADsAccessControlList obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			// XOR makes the hash independent of entry order, and two entries with equal hashes
			// cancel each other out. A null entry in the list makes the entry comparer throw.
			int hashCode = obj.AceCount ^ obj.AclRevision;
			foreach (IADsAccessControlEntry ace in obj)
			{
				hashCode ^= AdsAccessControlEntryComparer.Instance.GetHashCode(ace);
			}
			return hashCode;
		}
	}
}
