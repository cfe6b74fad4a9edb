/*
 * A directory object whose base type code is always set to Computer by the constructor, extended
 * with a computer type, an account status and a password status. Because the constructor rejects
 * null statuses, the AccountStatus and PasswordStatus properties never return null.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class DirectoryComputer : DirectoryObject
	{
		private DirectoryComputerType computerType;
		private DirectoryAccountStatus accountStatus;
		private DirectoryPasswordStatus passwordStatus;

		public DirectoryComputer(
			Guid guid,
			string dn,
			string objectType,
			string displayName,
			DirectoryComputerType computerType,
			DirectoryAccountStatus accountStatus,
			DirectoryPasswordStatus passwordStatus)
			: base(guid, dn, objectType, DirectoryObjectTypeCode.Computer, displayName)
		{
			// These checks run only after the base constructor has already run with guid, dn,
			// objectType and displayName.
			if (accountStatus == null)
			{
				throw new ArgumentNullException("accountStatus");
			}
			if (passwordStatus == null)
			{
				throw new ArgumentNullException("passwordStatus");
			}

			this.computerType = computerType;
			this.accountStatus = accountStatus;
			this.passwordStatus = passwordStatus;
		}

		public DirectoryComputerType ComputerType
		{
			get { return this.computerType; }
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
