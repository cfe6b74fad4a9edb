/*
 * Contract for getting Azure AD access tokens for a user credential, either as a Graph request
 * authentication delegate or as a blocking call that returns the ADAL result.
 */
using System.Net;

using Microsoft.Graph;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal interface IAzureADAuthClient
    {
        AuthenticateRequestAsyncDelegate CreateDelegateForHttp(
            NetworkCredential credential, string resource, string clientId, bool resetTokenCache);

        AuthenticationResult AcquireToken(
            NetworkCredential credential, string resource, string clientId, bool resetTokenCache);
    }
}
