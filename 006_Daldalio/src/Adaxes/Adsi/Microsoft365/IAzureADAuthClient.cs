/*
 * Contract for getting an MSAL AuthenticationResult for a resource from an authority URL and a
 * tenant credential, in awaitable and blocking forms.
 */
#nullable enable
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal interface IAzureADAuthClient
{
    Task<AuthenticationResult> AcquireTokenAsync(string authUrl, M365TenantCredential credential, string resource, AzureADAuthOptions options, CancellationToken cancellationToken);
    AuthenticationResult AcquireToken(string authUrl, M365TenantCredential credential, string resource, AzureADAuthOptions options);
}
