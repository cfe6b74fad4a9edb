/*
 * Answers identity and group-membership questions for a directory object, and can treat its
 * synchronized on-premise or Azure AD partner as the same object. The constructor looks up the
 * partner once. The parent-group GUID sets, one for all levels and one for direct membership only,
 * are built on first query and then reused. Each set is the union of both objects' memberships.
 * IsSameObjectOrParentGroup dispatches on the checked object's class: a group is tested for
 * membership, and anything else for GUID identity.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// An instance of this class is created to avoid double-resolving of parent groups for an AD object and its synced Azure AD object 
	/// </summary>
	internal class AdmObjectWithParentGroups
	{
		public AdmObjectWithParentGroups(IAdmObject admObject, bool includeSyncedObjects)
		{
			this.admObject = admObject.AsNonPipelined();
			if (includeSyncedObjects)
			{
				// GetSyncPartner(false) leaves hidden Azure AD objects out, and it returns null
				// when no partner is found, so every partner use below checks for null.
				this.admObjectSyncPartner = this.admObject.GetSyncPartner(false);
			}

			// The directory queries run only when IsParentGroup or IsDirectParentGroup first reads
			// Value, so an instance that only checks identity never queries memberships.
			groupGuids = new Lazy<HashSet<Guid>>(() => GetGroupGuids(false));

			directGroupGuids = new Lazy<HashSet<Guid>>(() => GetGroupGuids(true));
		}

		public IAdmObject AdmObject => admObject;

		public bool IsSameObject(IAdmObject obj)
		{
			return IsSameObject(obj.ObjectInfo.ObjectGuid);
		}

		public bool IsSameObject(Guid objectGuid)
		{
			if (admObject.ObjectInfo.ObjectGuid == objectGuid)
				return true;

			if (null != admObjectSyncPartner
				&& admObjectSyncPartner.ObjectInfo.ObjectGuid == objectGuid)
			{
				return true;
			}

			return false;
		}

		public bool IsParentGroup(IAdmObject objToCheck)
		{
			return IsParentGroup(objToCheck.ObjectInfo.ObjectGuid);
		}

		public bool IsParentGroup(Guid objectGuid)
		{
			return groupGuids.Value.Contains(objectGuid);
		}

		public bool IsDirectParentGroup(IAdmObject objToCheck)
		{
			return IsDirectParentGroup(objToCheck.ObjectInfo.ObjectGuid);
		}

		public bool IsDirectParentGroup(Guid objectGuid)
		{
			return directGroupGuids.Value.Contains(objectGuid);
		}

		public bool IsSameObjectOrParentGroup(IAdmObject obj)
		{
			if (obj == null)
			{
				return false;
			}

			// The class name is compared case-insensitively, so "Group" and "group" both count as
			// groups.
			if (
				String.Equals(
					AdsiHelper.GetObjectClassName(obj.AsNonPipelined()),
					"group",
					StringComparison.OrdinalIgnoreCase
				)
			)
			{
				// the object is a group and we need to return true
				// if the managed object is a member of that group
				return IsParentGroup(obj);
			}

			return IsSameObject(obj);
		}

		private HashSet<Guid> GetGroupGuids(bool directOnly)
		{
			var groupGuids = new HashSet<Guid>(
				((IDirectoryGroupMembershipQueries)admObject).GetParentGroupGuids(directOnly)
			);
			if (null != admObjectSyncPartner)
			{
				var syncedParentGroupGuids = ((IDirectoryGroupMembershipQueries)admObjectSyncPartner)
					.GetParentGroupGuids(directOnly);

				groupGuids.UnionWith(syncedParentGroupGuids);
			}
			return groupGuids;
		}

		private readonly IAdmObject admObject;
		private readonly IAdmObject admObjectSyncPartner;
		private readonly Lazy<HashSet<Guid>> groupGuids;
		private readonly Lazy<HashSet<Guid>> directGroupGuids;
	}
}
