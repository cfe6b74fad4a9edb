/*
 * Extends the referenced-object info with a group type and scope. It always passes "group" as the
 * object type to the base constructor, along with the given DN, GUID, SID, display name and
 * recipientTypeDetails.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	public class DirectoryObjectReferenceReferencedGroupInfo : DirectoryObjectReferenceReferencedObjectInfo
	{
		private readonly DirectoryGroupType groupType;
		private readonly DirectoryGroupScope groupScope;

		public DirectoryObjectReferenceReferencedGroupInfo(string dn, System.Guid guid, Sid sid, string displayName, long recipientTypeDetails, DirectoryGroupType groupType, DirectoryGroupScope groupScope) : 
				base("group", dn, guid, sid, displayName, recipientTypeDetails)
		{
			this.groupType = groupType;
			this.groupScope = groupScope;
		}

		public DirectoryGroupType GroupType
		{
			get { return groupType; }
		}

		public DirectoryGroupScope GroupScope
		{
			get { return groupScope; }
		}
	}
}
