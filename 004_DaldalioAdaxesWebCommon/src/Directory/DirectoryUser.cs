/*
 * Directory user that always carries the type code User and requires account and password status
 * objects, fixed at construction and exposed read-only.
 */
using System;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryUser : DirectoryPerson
	{
		private DirectoryAccountStatus accountStatus;
		private DirectoryPasswordStatus passwordStatus;

		public DirectoryUser(Guid guid, string dn, string objectType, string displayName,
							 DirectoryAccountStatus accountStatus, DirectoryPasswordStatus passwordStatus)
			: base(guid, dn, objectType, DirectoryObjectTypeCode.User, displayName)
		{
			// Both statuses are required; a null for either throws before any field is set.
			if (accountStatus == null)
			{
				throw new ArgumentNullException("accountStatus");
			}

			if (passwordStatus == null)
			{
				throw new ArgumentNullException("passwordStatus");
			}

			this.accountStatus = accountStatus;
			this.passwordStatus = passwordStatus;
		}

		public DirectoryAccountStatus AccountStatus
		{
			get { return this.accountStatus; }
		}

		public DirectoryPasswordStatus PasswordStatus
		{
			get { return this.passwordStatus; }
		}
	}
}
