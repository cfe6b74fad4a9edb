/*
 * Verifies credentials for a managed domain, either on-premises by user name and password or in
 * Entra ID by tenant, app, secret and national cloud.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Directory;

internal interface IManagedDomain
{
    IVerifyCredentialResult VerifyOnPremiseCredential(string username, string password);
    IVerifyCredentialResult VerifyEntraCredential(string tenantId, string appId, string secret, AzureNationalCloud cloud);
}
