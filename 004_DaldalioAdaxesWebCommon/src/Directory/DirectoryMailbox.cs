/*
 * Person object for a mailbox that adds a read-only account status. The caller supplies the type
 * code rather than it being fixed here.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryMailbox : DirectoryPerson
	{
		private DirectoryAccountStatus accountStatus;

		public DirectoryMailbox(Guid guid, string dn, string objectType,
			DirectoryObjectTypeCode objectTypeCode,
			string displayName, DirectoryAccountStatus accountStatus)
			: base(guid, dn, objectType, objectTypeCode, displayName)
		{
			this.accountStatus = accountStatus;
		}

		public DirectoryAccountStatus AccountStatus
		{
			get
			{
				return this.accountStatus;
			}
		}
	}
}
