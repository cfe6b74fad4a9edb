using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Represents a directory object reference pointing to object identified by ObjectKey subclass.
	/// </summary>
	public class ConcreteDirectoryObjectReference : DirectoryObjectReference
	{
		private DirectoryObjectKey key;
		private DirectoryObjectReferenceReferencedObjectInfo refObjectInfo;

		/// <summary>
		/// ConcreteDirectoryObjectReference constructor.
		/// </summary>
		/// <param name="key">Object key.</param>
		/// <param name="refObjectInfo">Referenced object information.</param>
		/// <exception cref="System.ArgumentNullException">
		/// key is null.
		/// </exception>
		public ConcreteDirectoryObjectReference(
			DirectoryObjectKey key,
			DirectoryObjectReferenceReferencedObjectInfo refObjectInfo)
		{
			// Only the key is required; refObjectInfo may be null, and every getter below falls
			// back to it only when the key's own type does not carry the value.
			if (key == null)
				throw new ArgumentNullException("key");
			this.key = key;
			this.refObjectInfo = refObjectInfo;
		}

		/// <summary>
		/// Gets referenced object information.
		/// Optimizes performance.
		/// </summary>
		public override DirectoryObjectReferenceReferencedObjectInfo RefObjectInfo
		{
			get
			{
				return refObjectInfo;
			}
		}

		/// <summary>
		/// <see cref="Daldalio.Adaxes.Web.Common.Directory.DirectoryObjectReference.ReferenceType"/>
		/// </summary>
		public override DirectoryObjectReferenceType ReferenceType
		{
			get
			{
				return DirectoryObjectReferenceType.DirectoryObject;
			}
		}

		/// <summary>
		/// <see cref="System.Object.ToString"/>
		/// </summary>
		/// <returns>
		/// String representation of the underlying DirectoryObjectKey.
		/// </returns>
		public override string ToString()
		{
			return key.ToString();
		}

		/// <summary>
		/// Gets the object key.
		/// </summary>
		public DirectoryObjectKey Key
		{
			get
			{
				return key;
			}
		}
		/// <summary>
		/// Gets the referenced object SID if available.
		/// </summary>
		/// <returns>
		/// The referenced object SID or null if SID is not available.
		/// </returns>
		public Adsi.Sid GetObjectSid()
		{
			// A SID key answers directly; otherwise the SID comes from the optional
			// referenced-object info, which may be null.
			SidDirectoryObjectKey sidKey = key as SidDirectoryObjectKey;
			if (sidKey != null)
				return sidKey.ObjectSid;
			if (refObjectInfo != null)
				return refObjectInfo.Sid;
			return null;
		}
		/// <summary>
		/// Gets the referenced object GUID if available.
		/// </summary>
		/// <returns>
		/// The referenced object GUID or null if GUID is not available.
		/// </returns>
		public Guid? GetObjectGuid()
		{
			// A GUID key answers directly; otherwise fall back to the referenced-object info, and
			// return null when neither has one.
			GuidDirectoryObjectKey guidKey = key as GuidDirectoryObjectKey;
			if (guidKey != null)
				return guidKey.ObjectGuid;
			if (refObjectInfo != null)
				return refObjectInfo.Guid;
			return null;
		}
		/// <summary>
		/// Gets the referenced object DN if available.
		/// </summary>
		/// <returns>
		/// The referenced object DN or null if DN is not available.
		/// </returns>
		public Ldap.DN GetObjectDN()
		{
			// A DN key answers directly; otherwise the DN string from the referenced-object info
			// is parsed, and a null or empty string gives null rather than a parse failure.
			DNDirectoryObjectKey dnKey = Key as DNDirectoryObjectKey;
			if (dnKey != null)
				return dnKey.DN;
			if (refObjectInfo != null && !string.IsNullOrEmpty(refObjectInfo.DN))
			{
				return new Ldap.DN(refObjectInfo.DN);
			}
			return null;
		}

	}
}
