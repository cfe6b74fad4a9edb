/*
 * Holds an account's SID, optional DN and GUID, and the set of group SIDs it belongs to. It
 * answers group membership checks and picks the best key for finding the account in the directory
 * again.
 */
using Daldalio.Adaxes.Adsi;
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	public class AccountInfo
	{
		private readonly Sid objectSid;

		private readonly string objectDN;

		private readonly Guid? objectGuid;

		/// <summary>
		/// A private copy of the caller's list, so later changes to that list have no effect here
		/// and duplicate SIDs collapse into one entry.
		/// </summary>
		private readonly HashSet<Sid> groups;

		public AccountInfo(Sid objectSid, string objectDN, Guid? objectGuid, IList<Sid> groups)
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
			this.groups = new HashSet<Sid>(groups);
		}

		public Sid ObjectSid
		{
			get
			{
				return objectSid;
			}
		}

		public string ObjectDN
		{
			get
			{
				return objectDN;
			}
		}

		public Guid? ObjectGuid
		{
			get
			{
				return objectGuid;
			}
		}

		public bool IsInGroup(Sid groupSid)
		{
			if (groupSid == null)
			{
				throw new ArgumentNullException("groupSid");
			}
			return groups.Contains(groupSid);
		}

		public DirectoryObjectKey GetDirectoryObjectKey()
		{
			// The DN comes first, then the GUID, then the SID. A null or empty DN counts as
			// absent, so an account with an empty DN and a GUID gets a GUID key.
			if (!string.IsNullOrEmpty(objectDN))
			{
				return new DNDirectoryObjectKey(objectDN);
			}

			if (objectGuid.HasValue)
			{
				return new GuidDirectoryObjectKey(objectGuid.Value);
			}

			return new SidDirectoryObjectKey(objectSid);
		}
	}
}
