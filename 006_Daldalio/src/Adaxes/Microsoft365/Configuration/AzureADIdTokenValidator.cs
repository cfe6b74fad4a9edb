/*
 * Validates Azure AD ID tokens issued for a managed domain's app registration and extracts the
 * user's object id and preferred username. OpenID Connect metadata managers are cached per domain
 * name and dropped when a registration event reports the domain unregistered or updated, so the
 * next validation rebuilds one from current connection settings. The shared Lazy instance
 * subscribes to the static ManagedDomainServices.Registration event on construction, and Dispose
 * unsubscribes. A failed validation becomes a LogonFailureException, with a Graph lookup giving a
 * specific message when the signing key was not found.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.IdentityModel.Tokens;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Resources;


namespace Daldalio.Adaxes.Microsoft365.Configuration
{
	internal sealed class AzureADIdTokenValidator: IDisposable
	{
		#region Instance

		public static AzureADIdTokenValidator Instance => instance.Value;

		/// <summary>
		/// Created on the first access of Instance, using the shared Graph client provider.
		/// </summary>
		private static readonly Lazy<AzureADIdTokenValidator> instance =
			new Lazy<AzureADIdTokenValidator>(() => new AzureADIdTokenValidator(
				Directory.Connectors.Azure.GraphServiceClientProvider.Instance));

		#endregion

		#region Fields

		private readonly HttpClient httpClient = new HttpClient();
		private readonly IGraphServiceClientProvider serviceClientProvider;

		/// <summary>
		/// Keys are domain names compared case-insensitively; a manager keeps the authority it was
		/// created with until its entry is removed.
		/// </summary>
		private readonly ConcurrentDictionary<string, ConfigurationManager<OpenIdConnectConfiguration>> configs =
			new ConcurrentDictionary<string, ConfigurationManager<OpenIdConnectConfiguration>>(StringComparer.OrdinalIgnoreCase);

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="AzureADIdTokenValidator"/> class.
		/// </summary>
		/// <param name="serviceClientProvider">The service client provider.</param>
		public AzureADIdTokenValidator(IGraphServiceClientProvider serviceClientProvider)
		{
			this.serviceClientProvider = serviceClientProvider;

			ManagedDomainServices.Registration += this.ManagedDomainServices_Registration;
		}

		public void Dispose()
		{
			ManagedDomainServices.Registration -= this.ManagedDomainServices_Registration;
		}

		#endregion

		#region Public methods

		public async Task<AzureADIdTokenValidationResult> ValidateTokenAsync(string token,
			AzureADManagedDomain domain)
		{
			// Throws before any work if the domain is not operating; connection info must be set,
			// or GetConnectionInfo throws.
			domain.Status.EnsureOperating();

			var connectionInfo = (AzureADDomainConnectionInfo) domain.GetConnectionInfo(throwIfNotSet: true);

			var nationalCloud = new M365NationalCloudInfo(connectionInfo.NationalCloud);
			// With auth URL A and tenant T the authority is A/T, metadata is read from
			// A/T/.well-known/openid-configuration and the expected issuer is A/T/v2.0.
			var authority = nationalCloud.AuthUrl + "/" + connectionInfo.AzureDomainCredential.TenantId;

			// The authority is used only when this domain has no cached manager; a cached one is
			// reused even if connection settings changed, until a registration event removes it.
			var configManager = this.configs.GetOrAdd(domain.Name, _ =>
				new ConfigurationManager<OpenIdConnectConfiguration>(
					authority + "/.well-known/openid-configuration",
					new OpenIdConnectConfigurationRetriever(), this.httpClient));

			// The audience must equal the app registration's application id, and expiry is checked
			// with five minutes of clock tolerance.
			var validationParameters = new TokenValidationParameters
			{
				ConfigurationManager = configManager,
				ValidateIssuer = true,
				ValidIssuer = authority + "/v2.0",
				ValidateAudience = true,
				ValidAudience = connectionInfo.AzureDomainCredential.ApplicationId,
				ValidateLifetime = true,
				ClockSkew = TimeSpan.FromMinutes(5)
			};

			var tokenHandler = new JsonWebTokenHandler();
			var validationResult = await tokenHandler.ValidateTokenAsync(token, validationParameters)
				.ConfigureAwait(continueOnCapturedContext: false);

			if (!validationResult.IsValid)
			{
				var errorMessage = await this.GetValidationErrorMessage(validationResult.Exception, domain)
					.ConfigureAwait(continueOnCapturedContext: false);
				throw new LogonFailureException(Adsi.LogonFailureReason.InvalidCredentials,
					errorMessage, inner: null);
			}

			// Missing claims leave the out values null, so the result can carry a null username or
			// user id.
			validationResult.Claims.TryGetValue("oid", out var userId);
			validationResult.Claims.TryGetValue("preferred_username", out var username);

			return new AzureADIdTokenValidationResult((string) username, (string) userId);
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Only AzureAD domains are handled, and only unregistration or update removes a cached
		/// manager; new registrations need no action because managers are created on demand.
		/// </summary>
		private void ManagedDomainServices_Registration(object sender, ManagedDomainRegistrationEventArgs e)
		{
			if (e.ManagedDomain.DirectoryType != Directory.DirectoryType.AzureAD)
			{
				return;
			}

			if (e.RegistrationAction == ManagedDomainRegistrationAction.Unregistration ||
				e.RegistrationAction == ManagedDomainRegistrationAction.Update)
			{
				this.configs.TryRemove(e.ManagedDomain.Name, out _);
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Only a missing-signing-key failure triggers the Graph lookup, which fetches the service
		/// principal for this app's application id and returns the SAML-specific message when
		/// exactly one is found with SAML as its preferred single sign-on mode. Any Graph error is
		/// swallowed and the validator's own message is returned.
		/// </summary>
		private async Task<string> GetValidationErrorMessage(Exception exception, AzureADManagedDomain domain)
		{
			if (exception is SecurityTokenSignatureKeyNotFoundException)
			{
				try
				{
					var graphClient = this.serviceClientProvider.GetForDomain(domain.Name);
					var connectionInfo = (AzureADDomainConnectionInfo) domain.GetConnectionInfo(throwIfNotSet: true);

					var servicePrincipals = await graphClient.ServicePrincipals
						.GetAsync(config =>
						{
							config.QueryParameters.Filter =
								$"appId eq '{connectionInfo.AzureDomainCredential.ApplicationId}'";
							config.QueryParameters.Select = new[]
							{
								AzureADExtensions.ExtractPropertyName<ServicePrincipal>(p => p.PreferredSingleSignOnMode),
							};
						})
						.ConfigureAwait(continueOnCapturedContext: false);

					if (servicePrincipals?.Value != null && servicePrincipals.Value.Count == 1 &&
						servicePrincipals.Value[0].PreferredSingleSignOnMode == "saml")
					{
						return AccessControlStrings.ErrorValidateIdTokenSamlBasedApp;
					}
				}
				catch (Exception)
				{
				}
			}

			return exception.Message;
		}

		#endregion
	}

	/// <summary>
	/// Carries the preferred_username and oid claim values, either of which may be null.
	/// </summary>
	internal class AzureADIdTokenValidationResult
	{
		public AzureADIdTokenValidationResult(string username, string userId)
		{
			this.Username = username;
			this.UserId = userId;
		}

		public string Username { get; }
		public string UserId { get; }
	}
}
