/*
 * Contract for a disposable Microsoft 365 client: user lookup by object ID, UPN or email, account
 * creation and update, password and license changes, sign-in session revocation, MFA reset, and
 * tenant and app queries. GetTenantInfo takes no tenant argument, so the tenant comes from how the
 * instance was built. Instances come from IM365ApiFactory and are IDisposable, so the holder must
 * dispose them.
 */
#nullable enable
using System;
using System.Collections.Generic;
using Microsoft.Graph.Beta;
using Daldalio.Adaxes.Directory.Connectors.Azure;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal interface IM365Api : IDisposable
{
    /// <summary>
    /// The options argument defaults to None, so a call that passes nothing gets the plain lookup;
    /// the same default holds for the UPN and email lookups.
    /// </summary>
    M365AccountInfo GetUserAccountByObjectId(string objectId, GetUserAccountOptions options = GetUserAccountOptions.None);
    M365AccountInfo GetUserAccountByUpn(string userPrincipalName, GetUserAccountOptions options = GetUserAccountOptions.None);
    M365AccountInfo GetUserAccountByEmail(string email, GetUserAccountOptions options = GetUserAccountOptions.None);
    IList<M365UserLicense> GetUserAccountLicenses(string objectId);
    NewM365UserAccountInfo CreateUserAccount(CreateM365UserAccountProperties properties);
    void UpdateUserAccount(string objectId, UpdateM365UserAccountProperties properties);
    void SetUserAccountPassword(string objectId, string newPassword, bool mustChangePwdAtNextLogon);
    bool SetUserAccountLicenses(string objectId, IList<M365LicenseAssignmentModification> licenseModifications);
    M365Tenant GetTenantInfo();
    bool DoesUserAccountHasManagementRights(string userPrincipalName);
    EntraIdAppRightsValidator GetRightsValidator(M365AppSecretTenantCredential appCredential);
    string GetAppDisplayName(string appId);
    void RevokeM365SignInSessions(string objectId);
    void ResetM365Mfa(string objectId);
}
