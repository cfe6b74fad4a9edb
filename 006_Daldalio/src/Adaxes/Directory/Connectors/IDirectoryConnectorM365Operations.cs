/*
 * Microsoft 365 operations on a directory object: object ID lookup, account info, property
 * updates, sign-in session revocation and MFA reset. Account info and property updates take a
 * fixed M365Tenant; the others take a Func<bool, M365Tenant?>, so the tenant is fetched only when
 * the implementation calls the delegate, and it may be null.
 */
#nullable enable
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorM365Operations
{
    /// <summary>
    /// Returns a nullable Guid, so callers must handle the case of no ID.
    /// </summary>
    Guid? GetM365ObjectId(AdsPath objectPath, Func<bool, M365Tenant?> tenantProvider, DirectoryConnectorOperationContext context);
    M365AccountInfo GetAccountInfo(AdsPath objectPath, M365Tenant tenant, DirectoryConnectorOperationContext context);
    SetM365AccountPropertiesResult SetProperties(AdsPath objectPath, AdmM365AccountProperties properties, M365Tenant tenant, DirectoryConnectorOperationContext context);
    void RevokeM365SignInSessions(AdsPath objectPath, Func<bool, M365Tenant?> tenantProvider, DirectoryConnectorOperationContext context);
    void ResetM365Mfa(AdsPath objectPath, Func<bool, M365Tenant?> tenantProvider, DirectoryConnectorOperationContext context);
}
