/*
 * Obtains Azure AD access tokens through the ADAL library for a user given as a NetworkCredential.
 * A token can be returned once by a blocking call, or a Graph request delegate can stamp a bearer
 * token on each outgoing HTTP request. Both paths build an AuthenticationContext whose authority
 * comes from the domain of the user's UPN, optionally clearing its token cache. They then share
 * AcquireTokenAsyncCore, which tries the cache silently first and falls back to a username and
 * password request.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Microsoft.Graph;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal sealed class AzureADAuthClient : IAzureADAuthClient
    {
        const String authorityUriTemplate = "https://login.microsoftonline.com/{0}";


        /// <summary>
        /// The username check in CreateAuthContext runs here, so a badly formed name fails when the
        /// delegate is built. The cache reset likewise happens once, now, and not on every request.
        /// </summary>
        public AuthenticateRequestAsyncDelegate CreateDelegateForHttp(
            NetworkCredential credential, String resource, String clientId, Boolean resetTokenCache)
        {
            var authDelegateForHttpProvider =
                new AuthDelegateForHttpProvider(
                    CreateAuthContext(credential, resetTokenCache), credential, resource, clientId);

            return new AuthenticateRequestAsyncDelegate(authDelegateForHttpProvider.CreateAccessTokenAsync);
        }

        public AuthenticationResult AcquireToken(
            NetworkCredential credential, String resource, String clientId, Boolean resetTokenCache)
        {
            Task<AuthenticationResult> task =
                AcquireTokenAsyncCore(CreateAuthContext(credential, resetTokenCache), credential, resource, clientId);

            // Blocks on the task. An AggregateException is unwrapped so callers see the first
            // underlying error, such as an AdalException, instead of the wrapper.
            try
            {
                return task.Result;
            }
            catch (AggregateException e)
            {
                if (e.InnerExceptions.Count > 0)
                {
                    throw e.InnerExceptions[0];
                }

                throw;
            }
        }


        /// <summary>
        /// Only a UPN-style name with a domain part is accepted. For a name of the form
        /// user@domain, the domain fills authorityUriTemplate, so the token is requested from that
        /// tenant's authority. Any other style, or a UPN without a domain, throws
        /// ArgumentException.
        /// </summary>
        private AuthenticationContext CreateAuthContext(NetworkCredential credential, Boolean resetTokenCache)
        {
            var cracker = new PrincipalCracker(credential.UserName);

            if (cracker.Style != PrincipalStyle.Upn ||
                String.IsNullOrEmpty(cracker.Domain))
            {
                throw new ArgumentException(Office365Strings.ErrorUsernameFormat);
            }

            var authContext =
                new AuthenticationContext(String.Format(CultureInfo.InvariantCulture, authorityUriTemplate, cracker.Domain));

            // With the cache cleared, the silent attempt in AcquireTokenAsyncCore has no stored
            // token to return, so a fresh token has to come from the password request.
            if (resetTokenCache)
            {
                authContext.TokenCache.Clear();
            }

            return authContext;
        }

        private static async Task<AuthenticationResult> AcquireTokenAsyncCore(
            AuthenticationContext context, NetworkCredential credential, String resource, String clientId)
        {
            AuthenticationResult authenticationResult;

            try
            {
                authenticationResult = await context.AcquireTokenSilentAsync(resource, clientId,
                    new UserIdentifier(credential.UserName, UserIdentifierType.RequiredDisplayableId));
            }
            catch (AdalException e)
            {
                // specific error caused by large amount of distributed cached tokens for users
                // the only simplest solution is not use (acquire / cache) tokens
                // https://github.com/AzureAD/azure-activedirectory-library-for-dotnet/issues/605

                if (e.ErrorCode != "failed_to_acquire_token_silently" &&
                    e.ErrorCode != "interaction_required")
                {
                    throw;
                }

                authenticationResult = null;
            }

            // This is reached when the silent attempt failed with one of the two tolerated codes
            // or returned nothing; any other AdalException has already propagated.
            if (authenticationResult == null)
            {
                var userPasswordCredential =
                    new UserPasswordCredential(credential.UserName, credential.SecurePassword);

                // acquire auth token
                authenticationResult = await context.AcquireTokenAsync(resource, clientId, userPasswordCredential);
            }

            return authenticationResult;
        }


        /// <summary>
        /// Holds the arguments captured at creation, so every HTTP request gets its token from the
        /// same context. A token still in that context's cache is reused by the silent attempt.
        /// </summary>
        class AuthDelegateForHttpProvider
        {
            public AuthDelegateForHttpProvider(
                AuthenticationContext context, NetworkCredential credential, String resource, String clientId)
            {
                this.context = context;
                this.credential = credential;
                this.resource = resource;
                this.clientId = clientId;
            }

            public async Task CreateAccessTokenAsync(System.Net.Http.HttpRequestMessage request)
            {
                if (request == null)
                {
                    throw new ArgumentNullException(nameof(request));
                }

                var authenticationResult = 
                    await AcquireTokenAsyncCore(context, credential, resource, clientId);

                request.Headers.Authorization =
                    new AuthenticationHeaderValue("bearer", authenticationResult.AccessToken);
            }


            readonly AuthenticationContext context;
            readonly NetworkCredential credential;
            readonly String resource;
            readonly String clientId;
        }
    }
}
