/*
 * An immutable description of a referenced directory object: type, DN, GUID, SID, display name and
 * a recipient-type value. The six-argument constructor is the one Json.NET uses when
 * deserializing, matching its parameters to JSON property names. RecipientTypeDetails is excluded
 * from serialization, so a JSON round trip brings it back as 0.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Adsi;
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryObjectReferenceReferencedObjectInfo
	{
		private string objectType;
		private string dn;
		private Guid guid;
		private Sid sid;
		private string displayName;
		private long recipientTypeDetails;

		[JsonConstructor]
		public DirectoryObjectReferenceReferencedObjectInfo(
			string objectType, string dn, Guid guid, Sid sid, string displayName, long recipientTypeDetails)
		{
			this.objectType = objectType;
			this.dn = dn;
			this.guid = guid;
			this.sid = sid;
			this.displayName = displayName;
			this.recipientTypeDetails = recipientTypeDetails;
		}

		/// <summary>
		/// Sets recipientTypeDetails to 0, the same value a deserialized instance receives, because
		/// that property is never written to JSON.
		/// </summary>
		public DirectoryObjectReferenceReferencedObjectInfo(
			string objectType, string dn, Guid guid, Sid sid, string displayName)
			: this(objectType, dn, guid, sid, displayName, 0)
		{
		}

		public string ObjectType
		{
			get { return this.objectType; }
		}

		public string DN
		{
			get { return this.dn; }
		}

		public Guid Guid
		{
			get { return this.guid; }
		}

		public Sid Sid
		{
			get { return this.sid; }
		}

		public string DisplayName
		{
			get { return this.displayName; }
		}

		/// <summary>
		/// Excluded from JSON output. A copy read back through the JSON constructor gets 0 here.
		/// </summary>
		[JsonIgnore]
		public long RecipientTypeDetails
		{
			get { return this.recipientTypeDetails; }
		}
	}
}
