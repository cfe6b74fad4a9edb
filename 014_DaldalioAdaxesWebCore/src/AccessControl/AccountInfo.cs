/*
 * Holds the identity of a directory account: a required SID, an optional DN and GUID, and a
 * required set of group SIDs. The constructor rejects a null SID or group set but accepts a
 * missing DN or GUID. IsInGroup and GetGroups read the group set. GetDirectoryObjectKey turns
 * whichever identifier is present into a lookup key. The JsonDerivedType attributes let the two
 * subclasses be serialized as this base type.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	[JsonDerivedType(typeof(AuthenticatedUserAccountInfo))]
	[JsonDerivedType(typeof(ComputerAccountInfo))]
	public class AccountInfo
	{
		private readonly Sid objectSid;
		private readonly string objectDN;
		private readonly Guid? objectGuid;
		/// <summary>
		/// The field is private, so JsonInclude is needed for the serializer to write and read the
		/// group set.
		/// </summary>
		[JsonInclude]
		private readonly HashSet<Sid> groups;

		public AccountInfo(Sid objectSid, string objectDN, Guid? objectGuid, HashSet<Sid> groups)
		{
			if (objectSid == null)
			{
				throw new ArgumentNullException("objectSid");
			}
			if (groups == null)
			{
				throw new ArgumentNullException("groups");
			}
			this.objectSid = objectSid;
			this.objectDN = objectDN;
			this.objectGuid = objectGuid;
			// The caller's set is stored by reference, so later changes the caller makes to it
			// show up in IsInGroup and GetGroups.
			this.groups = groups;
		}

		public Sid ObjectSid
		{
			get
			{
				return this.objectSid;
			}
		}

		public string ObjectDN
		{
			get
			{
				return this.objectDN;
			}
		}

		public Guid? ObjectGuid
		{
			get
			{
				return this.objectGuid;
			}
		}

		public bool IsInGroup(Sid groupSid)
		{
			if (groupSid == null)
			{
				throw new ArgumentNullException("groupSid");
			}
			return this.groups.Contains(groupSid);
		}

		public Sid[] GetGroups()
		{
			// Each call returns a new array, so callers may change it freely; element order
			// follows the hash set and is not stable.
			return Enumerable.ToArray(this.groups);
		}

		public DirectoryObjectKey GetDirectoryObjectKey()
		{
			// The key is chosen in this order: DN, then GUID, then SID. An empty DN counts as
			// missing. If there is no DN and no GUID, the SID is used, and the constructor ensures
			// it is never null.
			if (!string.IsNullOrEmpty(this.objectDN))
			{
				return new DNDirectoryObjectKey(this.objectDN);
			}
			if (this.objectGuid.HasValue)
			{
				return new GuidDirectoryObjectKey(this.objectGuid.Value);
			}
			return new SidDirectoryObjectKey(this.objectSid);
		}
	}
}
