/*
 * Contract for operations on an Office 365 tenant: it looks up user accounts by object id, UPN or
 * email, creates and updates accounts, sets passwords and licenses, reads tenant info and checks
 * management rights. Instances are disposable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// Bit flags, so options can be combined; None (0) sets no option.
	/// </summary>
	[Flags]
	internal enum CreateO365ApiOptions
	{
		None = 0,
		IgnoreCredentialCache = 0x01
	}

	internal interface IO365Api : IDisposable
	{
		O365AccountInfo GetUserAccountByObjectId(Guid objectId);

		O365AccountInfo GetUserAccountByUpn(string userPrincipalName);

		O365AccountInfo GetUserAccountByEmail(string email);

		NewO365UserAccountInfo CreateUserAccount(CreateO365UserAccountProperties properties);

		void UpdateUserAccount(Guid objectId, UpdateO365UserAccountProperties properties);

		void SetUserAccountPassword(Guid objectId, string newPassword);

		void SetUserAccountLicenses(Guid objectId, IList<O365LicenseAssignmentModification> licenseModifications);

		O365Tenant GetTenantInfo();

		bool DoesUserAccountHasManagementRights(string userPrincipalName);
	}
}
