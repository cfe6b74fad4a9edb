/*
 * Holds an editable, serializable access control entry and an ordered list of such entries, both
 * exposed to COM through the interop ADSI interfaces. Either type can be built from any object
 * that implements the matching interface. The list constructor copies the revision and wraps each
 * source entry in a new AdsAccessControlEntry, which copies that entry's fields one by one. Entry
 * equality and the match used by RemoveAce both come from AdsAccessControlEntryComparer, so
 * entries that differ only in trustee case or GUID spelling count as the same. Two static helpers
 * classify an entry's ACE type as an access (allowed or denied) type or an object-specific type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Resources = Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Adsi.Exceptions;
using System.DirectoryServices.Protocols;
using System.Collections;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	[Guid("72119B5E-38FF-4efc-ADBB-02E79DA02F8C")]
	[ComVisible(true)]
	public sealed class AdsAccessControlEntry : Daldalio.Adaxes.Interop.Adsi.AccessControl.IADsAccessControlEntry
	{
		private ADS_RIGHTS_ENUM accessMask;
		private ADS_ACETYPE_ENUM aceType;
		private ADS_ACEFLAG_ENUM aceFlags;
		private ADS_FLAGTYPE_ENUM flags;
		private string objectType;
		private string inheritedObjectType;
		private string trustee;

		public AdsAccessControlEntry()
		{
		}

		/// <summary>
		/// Copies every field from an existing interop entry. The assignments go through the
		/// property setters, so the source AceType passes the same enum check as any caller's
		/// value. Null strings are skipped and leave the fields at their default null.
		/// </summary>
		internal AdsAccessControlEntry(object accessControlEntry)
		{
			if (accessControlEntry == null)
				throw new ArgumentNullException("accessControlEntry");

			Daldalio.Adaxes.Interop.Adsi.AccessControl.IADsAccessControlEntry adsiACE = 
				accessControlEntry as Daldalio.Adaxes.Interop.Adsi.AccessControl.IADsAccessControlEntry;

			if (adsiACE == null)
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(
						Strings.ErrorObjectNotImplementInterfaceTemplate,
						typeof(Daldalio.Adaxes.Interop.Adsi.AccessControl.IADsAccessControlEntry).FullName),
					"accessControlEntry");
			}

			this.AccessMask = adsiACE.AccessMask;
			this.AceType = adsiACE.AceType;
			this.AceFlags = adsiACE.AceFlags;
			this.Flags = adsiACE.Flags;

			if (adsiACE.ObjectType != null)
				this.ObjectType = adsiACE.ObjectType;
			if (adsiACE.InheritedObjectType != null)
				this.InheritedObjectType = adsiACE.InheritedObjectType;
			if (adsiACE.Trustee != null)
				this.Trustee = adsiACE.Trustee;
		}

		public ADS_RIGHTS_ENUM AccessMask
		{
			get { return this.accessMask; }
			set { this.accessMask = value; }
		}

		public ADS_ACETYPE_ENUM AceType
		{
			get { return this.aceType; }
			set 
			{
				// Only the ACE type is range-checked; the mask and flag setters store any value
				// unchecked.
				ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_ACETYPE_ENUM), (int)value);
				this.aceType = value; 
			}
		}

		public ADS_ACEFLAG_ENUM AceFlags
		{
			get { return this.aceFlags; }
			set { this.aceFlags = value; }
		}

		public ADS_FLAGTYPE_ENUM Flags
		{
			get { return this.flags; }
			set { this.flags = value; }
		}

		public string ObjectType
		{
			get { return this.objectType; }
			set { this.objectType = value; }
		}

		public string InheritedObjectType
		{
			get { return this.inheritedObjectType; }
			set { this.inheritedObjectType = value; }
		}

		public string Trustee
		{
			get { return this.trustee; }
			set { this.trustee = value; }
		}

		/// <summary>
		/// Equality is value-based over all seven fields through the shared comparer. Any object
		/// that is not an AdsAccessControlEntry is unequal here, including another
		/// IADsAccessControlEntry implementation, even though the comparer itself would accept one.
		/// </summary>
		public override bool Equals(object obj)
		{
			AdsAccessControlEntry adsACE = obj as AdsAccessControlEntry;
			if (adsACE == null)
			{
				return false;
			}

			return AdsAccessControlEntryComparer.Instance.Equals(this, adsACE);
		}

		/// <summary>
		/// Delegates to the comparer's field-wise XOR hash, so the hash changes whenever a field is
		/// set; an entry used as a dictionary key must not be modified afterwards.
		/// </summary>
		public override int GetHashCode()
		{
			return AdsAccessControlEntryComparer.Instance.GetHashCode(this);
		}

		/// <summary>
		/// True for the eight allowed and denied types: plain, object, callback and
		/// callback-object. Audit and alarm types return false. The type is first checked against
		/// ADS_ACETYPE_ENUM.
		/// </summary>
		internal static bool IsAccessEntry(IADsAccessControlEntry entry)
		{
			if (entry == null)
				throw new ArgumentNullException("entry");

			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_ACETYPE_ENUM), (int)entry.AceType);

			return entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_CALLBACK ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_CALLBACK_OBJECT;
		}

		/// <summary>
		/// True for every object-specific type, including the audit and alarm variants. An entry
		/// can therefore be both an access entry and an object entry, for example
		/// ADS_ACETYPE_ACCESS_DENIED_OBJECT.
		/// </summary>
		internal static bool IsObjectEntry(IADsAccessControlEntry entry)
		{
			if (entry == null)
				throw new ArgumentNullException("entry");

			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADS_ACETYPE_ENUM), (int)entry.AceType);

			return entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_ALLOWED_CALLBACK_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_ACCESS_DENIED_CALLBACK_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_ALARM_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_ALARM_CALLBACK_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_AUDIT_OBJECT ||
				entry.AceType == ADS_ACETYPE_ENUM.ADS_ACETYPE_SYSTEM_AUDIT_CALLBACK_OBJECT;
		}
	}

	/// <summary>
	/// Ordered list backed by an ArrayList. Entries keep insertion order, duplicates are allowed,
	/// and the stored objects are the callers' own instances, not copies.
	/// </summary>
	[Serializable]
	[Guid("06AE52BD-E4D7-4c5d-AA4F-B0F5E1EC4AC2")]
	[ComVisible(true)]
	public sealed class AdsAccessControlEntryCollection
		: IADsAccessControlList,
		IEnumerable,
		IEnumerable<IADsAccessControlEntry>
	{
		internal const int NotObjectAclRevision = 2;	// ADS_ACL_REVISION
		internal const int ObjectAclRevision = 4;		// ADS_ACL_REVISION_DS

		private int aclRevision = 0;
		/// <summary>
		/// Explicit count assigned through AceCount. While it stays 0, the reported count is just
		/// the number of stored entries.
		/// </summary>
		private int aceCount = 0;
		private ArrayList container = new ArrayList();

		public AdsAccessControlEntryCollection()
		{
		}

		internal AdsAccessControlEntryCollection(object accessControlList)
		{
			if (accessControlList == null)
				throw new ArgumentNullException("accessControlList");

			IADsAccessControlList adsiACL = accessControlList as IADsAccessControlList;

			if (adsiACL == null)
			{
				throw new ArgumentException(
					ExceptionHelper.FormatMessage(
						Strings.ErrorObjectNotImplementInterfaceTemplate,
						typeof(IADsAccessControlList).FullName),
					"accessControlList");
			}

			this.AclRevision = adsiACL.AclRevision;

			// Each source entry is wrapped in a fresh AdsAccessControlEntry, so the new list
			// shares no entry objects with the source.
			foreach (object ade in adsiACL)
			{
				AddAce(new AdsAccessControlEntry(ade));
			}
		}

		public int AclRevision
		{
			get { return this.aclRevision; }
			set { this.aclRevision = value; }
		}

		public int AceCount
		{
			get
			{
				// A negative stored count is returned as is; otherwise the larger of the stored
				// count and the real number of entries wins. Example: with 3 entries, after
				// AceCount = 5 the getter returns 5 while enumeration yields 3; after AceCount = 1
				// the list is cut to 1 entry and 1 is returned.
				return this.aceCount < 0 ? this.aceCount : Math.Max(container.Count, this.aceCount);
			}
			set
			{
				// Only a non-negative value below the current entry count truncates; larger or
				// negative values are just remembered.
				if (value < container.Count && value >= 0)
				{
					TruncateContainer(value);
				}
				this.aceCount = value;
			}
		}

		public void AddAce(object accessControlEntry)
		{
			if (accessControlEntry == null)
				throw new ArgumentNullException("accessControlEntry");

			// This check keeps every stored item an IADsAccessControlEntry, which the casts in the
			// enumerator and the indexer rely on.
			IADsAccessControlEntry adsiACE = accessControlEntry as IADsAccessControlEntry;
			if (adsiACE == null)
			{
				throw new DirectoryComException(
						ExceptionHelper.FormatMessage(
							Strings.ErrorObjectNotImplementInterfaceTemplate,
							typeof(IADsAccessControlEntry).FullName),
						-2147463160);
			}

			// The object is stored as given, not copied, so later changes made through the
			// caller's reference show up in this list.
			this.container.Add(accessControlEntry);
		}

		public void RemoveAce(object accessControlEntry)
		{
			if (accessControlEntry == null)
				throw new ArgumentNullException("accessControlEntry");

			IADsAccessControlEntry adsiACE = accessControlEntry as IADsAccessControlEntry;
			
			if (adsiACE == null)
			{
				throw new DirectoryComException(
						ExceptionHelper.FormatMessage(
							Strings.ErrorObjectNotImplementInterfaceTemplate,
							typeof(IADsAccessControlEntry).FullName),
						-2147463160);
			}

			// Matches by value through the comparer, not by reference, and removes only the first
			// equal entry; a duplicate stays in the list.
			for (int i = 0; i < container.Count; i++)
			{
				if (AdsAccessControlEntryComparer.Instance.Equals(container[i] as IADsAccessControlEntry, adsiACE))
				{
					container.RemoveAt(i);
					return;
				}
			}

			// Reached when no stored entry compares equal, for example when the list is empty.
			throw new DirectoryComException(
					AdsiStrings.ErrorAccessControlEntryNotExist,
					-2147467259);
		}

		/// <summary>
		/// Goes through the copying constructor, since this class is itself an
		/// IADsAccessControlList. The copy gets the same revision and new entry objects, and its
		/// AceCount is recomputed from its entries.
		/// </summary>
		public object CopyAccessList()
		{
			return new AdsAccessControlEntryCollection(this);
		}

		public IEnumerator GetEnumerator()
		{
			// The non-generic enumerator reuses the typed iterator below.
			return ((IEnumerable<IADsAccessControlEntry>)this).GetEnumerator();
		}
		
		#region IEnumerable<IADsAccessControlEntry> Members

		IEnumerator<IADsAccessControlEntry> IEnumerable<IADsAccessControlEntry>.GetEnumerator() {
			foreach (IADsAccessControlEntry item in container) {
				yield return item;
			}
		}

		#endregion

		public IADsAccessControlEntry this[int index]
		{
			// Returns the stored object itself; an index outside 0..Count-1 throws from ArrayList.
			get { return container[index] as IADsAccessControlEntry; } 
		}

		private void TruncateContainer(int newCount)
		{
			// Called only with 0 <= newCount < Count, so RemoveRange drops the tail from newCount
			// to the end; for Count 4 and newCount 1 it removes 3 items.
			this.container.RemoveRange(newCount, this.container.Count - newCount);
		}
	}
}
