/*
 * Directory object with the Group type code that also carries the group's type and scope. Both are
 * set once in the constructor and are read-only afterwards.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryGroup : DirectoryObject
	{
		private DirectoryGroupType groupType;
		private DirectoryGroupScope groupScope;

		public DirectoryGroup(Guid guid, string dn, string objectType,
			string displayName, DirectoryGroupType groupType, DirectoryGroupScope groupScope)
			:
			base(guid, dn, objectType, DirectoryObjectTypeCode.Group, displayName)
		{
			// Stored without checks, so whatever the caller supplied is reported unchanged.
			this.groupType = groupType;
			this.groupScope = groupScope;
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
