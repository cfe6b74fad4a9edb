/*
 * Wraps a required directory object key plus optional cached object info, and answers SID, GUID
 * and DN lookups. Each getter first checks whether the key itself is of the matching kind. If it
 * is not, the getter falls back to the cached info. When the info is null and the key is of
 * another kind, each getter returns null. ToString yields the key's text.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	/// <summary>
	/// Represents a reference to a directory object.
	/// </summary>
	public class ConcreteDirectoryObjectReference : DirectoryObjectReference
	{
		private readonly DirectoryObjectKey key;
		private readonly DirectoryObjectReferenceReferencedObjectInfo refObjectInfo;

		public ConcreteDirectoryObjectReference(DirectoryObjectKey key, DirectoryObjectReferenceReferencedObjectInfo refObjectInfo)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			this.key = key;
			this.refObjectInfo = refObjectInfo;
		}

		/// <summary>
		/// Gets information about the referenced object.
		/// </summary>
		public override DirectoryObjectReferenceReferencedObjectInfo RefObjectInfo
		{
			get { return refObjectInfo; }
		}

		public override DirectoryObjectReferenceType ReferenceType
		{
			get { return DirectoryObjectReferenceType.DirectoryObject; }
		}

		public override string ToString()
		{
			return key.ToString();
		}

		public DirectoryObjectKey Key
		{
			get { return key; }
		}

		public Daldalio.Adaxes.Adsi.Sid GetObjectSid()
		{
			var key = this.key as SidDirectoryObjectKey;
			if (key != null)
				return key.ObjectSid;

			// Reached only when the key is not a SID key, so the cached info supplies the SID,
			// which may itself be null.
			if (refObjectInfo != null)
				return refObjectInfo.Sid;

			return null;
		}

		public Guid? GetObjectGuid()
		{
			var key = this.key as GuidDirectoryObjectKey;
			if (key != null)
				return key.ObjectGuid;

			// The info's Guid is non-nullable, so whenever info is present a value is returned;
			// null comes back only when both the key kind and the info fail.
			if (refObjectInfo != null)
				return refObjectInfo.Guid;

			return null;
		}

		public Daldalio.Adaxes.Ldap.DN GetObjectDN()
		{
			var key = Key as DNDirectoryObjectKey;
			if (key != null)
			{
				// ok, we have this property as explicitly specified object key
				return key.GetDN();
			}

			// otherwise use ref object info
			if (refObjectInfo != null && !string.IsNullOrEmpty(refObjectInfo.DN))
				return new Daldalio.Adaxes.Ldap.DN(refObjectInfo.DN);

			return null;
		}
	}
}
