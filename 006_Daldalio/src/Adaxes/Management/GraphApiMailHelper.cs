/*
 * Authenticates an Entra ID application with its client ID, tenant ID and client secret, and
 * checks whether it can send mail. Token, authority and resource URLs all come from the national
 * cloud setting through M365NationalCloudInfo. Validation runs in stages: required fields first,
 * then a Graph lookup of the application's service principal by appId, then a search of that
 * principal's app role assignments. The mailbox check also finds the tenant's initial domain
 * through Graph and runs Get-MailboxPermission through an Exchange Online PowerShell executor.
 * Each method builds its own Graph client, and the role GUID constant is the only shared state.
 */
using System;
using System.Threading.Tasks;
using Azure.Identity;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Identity.Client;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Management
{
    internal class GraphApiMailHelper
    {
        /// <summary>
        /// Uses the client credentials flow to get an app-only token for Exchange. The authority is
        /// the national cloud's sign-in URL joined with the tenant, and any failure from building
        /// the app or acquiring the token is rethrown as a COM exception.
        /// </summary>
        public static async Task<AuthenticationResult> GetAuthTokenAsync(IAdmSmtpEntraIdAuth entraIdAuth)
        {
            string clientId = entraIdAuth.ClientId;
            string tenantId = entraIdAuth.TenantId;
            string clientSecret = entraIdAuth.ClientSecret;
            var cloudProperties = new M365NationalCloudInfo(entraIdAuth.NationalCloud);

            try
            {
                var confidentialClientApp = ConfidentialClientApplicationBuilder.Create(clientId)
                                                                                .WithAuthority(cloudProperties.AuthUrl, tenantId, true)
                                                                                .WithClientSecret(clientSecret)
                                                                                .Build();

                // Produces a single Exchange scope ending in ".default", which the client
                // credentials flow needs.
                string[] scopes = GetExchangeAuthScopes(entraIdAuth.NationalCloud);

                // Retrieve the authentication result
                var authResult = await confidentialClientApp.AcquireTokenForClient(scopes).ExecuteAsync();
                return authResult;
            }
            catch (Exception e)
            {
                throw AzureADExceptionHelper.ToComException(e);
            }
        }

        /// <summary>
        /// Resolves the application's display name by looking up its service principal in the
        /// tenant through Graph.
        /// </summary>
        public static string GetAppDisplayName(IAdmSmtpEntraIdAuth entraIdAuth)
        {
            var graphServiceClient = GetGraphServiceClient(entraIdAuth);
            ServicePrincipal principal = GetServicePrincipal(entraIdAuth, graphServiceClient);
            return principal.AppDisplayName;
		}

        /// <summary>
        /// Field checks come before any network call, so empty values fail fast without contacting
        /// Graph. Validation passes when no unique service principal is found or when it holds the
        /// required role; otherwise it throws.
        /// </summary>
        public static void ValidateEntraIdAuth(IAdmSmtpEntraIdAuth entraIdAuth)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(entraIdAuth.ClientId, "ClientId");
            ExceptionHelper.ThrowIfNullOrEmpty(entraIdAuth.TenantId, "TenantId");
            if (string.IsNullOrEmpty(entraIdAuth.ClientSecret))
                throw new ArgumentException(Daldalio.Adaxes.Resources.Microsoft365Strings.ErrorAppSecretInvalid);

            var graphServiceClient = GetGraphServiceClient(entraIdAuth);
            var principal = GetServicePrincipal(entraIdAuth, graphServiceClient);
            // GetServicePrincipal returns null when the filter matches zero or several principals.
            if (principal == null)
            {
                return; //no such service principal
            }

            string servicePrincipal_id = principal.Id!;
            // ExecuteSync blocks on the async Graph call, and ToComException turns its failures
            // into COM errors.
            var assignedAppRolesForApp = graphServiceClient.ServicePrincipals[servicePrincipal_id].AppRoleAssignments.GetAsync().ToComException().ExecuteSync();
            if (assignedAppRolesForApp?.Value != null)
            {
                foreach (var role in assignedAppRolesForApp.Value)
                {
                    // A single matching assignment is enough to pass validation.
                    if (smtpSendAsAppRoleId.Equals(role.AppRoleId))
                        return;
                }
            }

            // Reached when the principal has no role assignments or none of them carries the
            // required role ID.
            throw new DirectoryComException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Microsoft365Strings.ErrorApplicationDoesNotHaveSmtpSendAsApp, principal.AppDisplayName));

        }

        /// <summary>
        /// Ends in one of three ways. It returns with hasError false when an allow entry with
        /// FullAccess exists or the tenant has no initial domain. It returns with hasError true
        /// when any step inside the try throws. It throws when the command succeeds but no
        /// qualifying entry is found.
        /// </summary>
        public static void ValidateMailboxRightsFullAccess(IAdmSmtpEntraIdAuth entraIdAuth, string fromMailArg, out bool hasError)
        {
            hasError = false;
            //Try execute PS-command Get-MailboxPermission for the targeted mailbox
            try
            {
                using var graphServiceClient = GetGraphServiceClient(entraIdAuth);
                var principal = GetServicePrincipal(entraIdAuth, graphServiceClient);

                var command = new GetMailboxPermissionCommand();
                command.Identity = fromMailArg;
                // Limits the permission query to entries granted to the application's own AppId on
                // the target mailbox.
                command.User = principal.AppId;

                var creds = new M365AppSecretTenantCredential(
                    entraIdAuth.ClientId, 
                    AdsiConvert.ConvertToSecureString(entraIdAuth.ClientSecret), 
                    entraIdAuth.TenantId, principal.AppDisplayName);

                // The Exchange Online executor needs the tenant's initial domain, so without one
                // the check is skipped rather than failed.
                var domain = GetTenantInitialDomain(graphServiceClient);
                if (domain == null)
                    return; //no error

                // new Guid throws FormatException when TenantId is not a GUID, which the catch
                // below reports through hasError.
                var exchangeParams = new ExchangeOnlinePSCommandExecutorParams(new Guid(entraIdAuth.TenantId), domain, creds, new M365NationalCloudInfo(entraIdAuth.NationalCloud));
                using var psExecutor = ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(exchangeParams);
                psExecutor.Execute(command);//will throw exception on error
                if (command.ResultPermissions != null)
                {
                    foreach (MailboxAcePropertySet peprm in command.ResultPermissions)
                    {
                        // Deny entries are ignored. AccessRights is a flag set, so an entry
                        // holding FullAccess together with other rights still qualifies.
                        if (!peprm.Deny && (peprm.AccessRights & MailboxRights.FullAccess) != 0)
                        {
                            return;//has permissions now
                        }
                    }
                }

            }
            catch
            {
                hasError = true;
                return;
            }

            // Lies outside the try, so this exception reaches the caller instead of setting
            // hasError. Building its message runs a second service principal lookup.
            throw new DirectoryComException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Microsoft365Strings.ErrorApplicationDoesNotHaveSendAsPermissions, GetAppDisplayName(entraIdAuth)));
        }
        /// <summary>
        /// Builds a new Graph client that authenticates with the client secret against the national
        /// cloud's authority host and requests the cloud's Graph ".default" scope.
        /// </summary>
        public static GraphServiceClient GetGraphServiceClient(IAdmSmtpEntraIdAuth auth)
        {
            var cloudProperties = new M365NationalCloudInfo(auth.NationalCloud);
            var scope = GetGraphApiUrlScope(auth.NationalCloud);
            var tenantId = auth.TenantId;
            var clientId = auth.ClientId;
            var clientSecret = auth.ClientSecret;
            var options = new ClientSecretCredentialOptions
            {
                AuthorityHost = new Uri(cloudProperties.AuthUrl)
            };
            var tokenCredentialsProvider = new ClientSecretCredential(tenantId, clientId, clientSecret, options);
            var graphClient = new GraphServiceClient(tokenCredentialsProvider, new[] { scope });
            return graphClient;
        }
        /// <summary>
        /// Adds "/.default" when the resource URL lacks a trailing slash and ".default" when it has
        /// one. Either way exactly one slash comes before ".default".
        /// </summary>
        static string[] GetExchangeAuthScopes(AzureNationalCloud nationalCloud)
        {
            var cloudProperties = new M365NationalCloudInfo(nationalCloud);
            string scope = cloudProperties.ExchangeAuthResourceUrl;
            if (!scope.EndsWith("/", StringComparison.Ordinal))
                scope += "/.default";
            else
                scope += ".default";
            return new string[] { scope };
        }
        /// <summary>
        /// Same suffix rule as GetExchangeAuthScopes, applied to the Graph API URL and returned as
        /// a single string.
        /// </summary>
        static string GetGraphApiUrlScope(AzureNationalCloud nationalCloud)
        {
            var cloudProperties = new M365NationalCloudInfo(nationalCloud);
            string scope = cloudProperties.GraphApiUrl;
            if (!scope.EndsWith("/", StringComparison.Ordinal))
                scope += "/.default";
            else
                scope += ".default";
            return scope;
        }
        /// <summary>
        /// Filters service principals by appId. Single quotes in the client ID are doubled, as
        /// OData string literals need, so an ID a'b becomes 'a''b'.
        /// </summary>
        static ServicePrincipal? GetServicePrincipal(IAdmSmtpEntraIdAuth entraIdAuth, GraphServiceClient serviceClient)
        {
            string filter = $"appId eq '{entraIdAuth.ClientId?.Replace("'", "''")}'";
            ServicePrincipalCollectionResponse? resp;
            try
            {
                resp = serviceClient.ServicePrincipals.GetAsync(config =>
                {
                    config.QueryParameters.Filter = filter;
                }).ExecuteSync();
            }
            catch (Exception e)
            {
                throw AzureADExceptionHelper.ToComException(e);
            }

            // Treats an ambiguous result the same as no result.
            if (resp?.Value == null || resp.Value.Count != 1)
            {
                return null;// no such app
            }
            else
                return resp.Value[0];
        }

        /// <summary>
        /// Reads only the first organization returned and gives back the name of the first verified
        /// domain flagged as initial, or null when there is none.
        /// </summary>
        static string? GetTenantInitialDomain(GraphServiceClient graphServiceClient)
        {
            var org = graphServiceClient.Organization.GetAsync().ToComException().ExecuteSync();
            if (org?.Value == null || org.Value.Count == 0)
                return null;
            var o = org.Value[0];
            if (o.VerifiedDomains != null)
            {
                foreach (var d in o.VerifiedDomains)
                {
                    if (d.IsInitial != null && d.IsInitial.Value)
                        return d.Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Compared with each AppRoleId assigned to the service principal in ValidateEntraIdAuth.
        /// </summary>
        private static readonly Guid smtpSendAsAppRoleId = new Guid("7146a1f0-8703-45b3-9eae-527a64c00995");//http://graph.microsoft.com/scenarios/exchange/sendmailwithsmtpsendasapp and http://graph.microsoft.com/scenarios/exchange/manageemails
    }
}
