/*
 * Immutable holder for what is known about a referenced directory object: type name, DN, GUID,
 * SID, display name and recipientTypeDetails. Json.NET rebuilds it through the six-argument
 * constructor marked JsonConstructor, matching JSON properties to parameter names.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	/// <summary>
	/// References holder for referenced object information.
	/// </summary>
	public class DirectoryObjectReferenceReferencedObjectInfo
	{
		private readonly string objectType;
		private readonly string dn;
		private readonly System.Guid guid;
		private readonly Sid sid;
		private readonly string displayName;
		private readonly long recipientTypeDetails;

		[JsonConstructor]
		public DirectoryObjectReferenceReferencedObjectInfo(string objectType, string dn, System.Guid guid, Sid sid, string displayName, long recipientTypeDetails)
		{
			this.objectType = objectType;
			this.dn = dn;
			this.guid = guid;
			this.sid = sid;
			this.displayName = displayName;
			this.recipientTypeDetails = recipientTypeDetails;
		}

		/// <summary>
		/// Shorthand for callers with no recipient data; recipientTypeDetails becomes 0.
		/// </summary>
		public DirectoryObjectReferenceReferencedObjectInfo(string objectType, string dn, System.Guid guid, Sid sid, string displayName) :
				this(objectType, dn, guid, sid, displayName, 0)
		{
		}

		public string ObjectType
		{
			get { return objectType; }
		}

		public string DN
		{
			get { return dn; }
		}

		public System.Guid Guid
		{
			get { return guid; }
		}

		public Sid Sid
		{
			get { return sid; }
		}

		public string DisplayName
		{
			get { return displayName; }
		}

		/// <summary>
		/// Gets object's recipientTypeDetails
		/// </summary>
		[JsonIgnore]
		public long RecipientTypeDetails
		{
			// JsonIgnore keeps this out of serialized JSON, so an instance written and read back
			// through the JsonConstructor gets 0 here whatever it held before.
			get { return recipientTypeDetails; }
		}
	}
}
