/*
 * Reference information for a group. It passes the fixed object class "group" to its base together
 * with DN, GUID, SID, display name and recipient type details, and keeps the group type and scope
 * itself.
 */
using System;

using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryObjectReferenceReferencedGroupInfo :
		DirectoryObjectReferenceReferencedObjectInfo
	{
		private DirectoryGroupType	groupType;
		private DirectoryGroupScope	groupScope;

		public DirectoryObjectReferenceReferencedGroupInfo(string dn, Guid guid, Sid sid,
			string displayName, long recipientTypeDetails, DirectoryGroupType groupType, 
			DirectoryGroupScope groupScope)
			:
			base("group", dn, guid, sid, displayName, recipientTypeDetails)
		{
			this.groupType	= groupType;
			this.groupScope	= groupScope;
		}

		public DirectoryGroupType GroupType
		{
			get
			{
				return this.groupType;
			}
		}
		public DirectoryGroupScope GroupScope
		{
			get
			{
				return this.groupScope;
			}
		}
	}
}
