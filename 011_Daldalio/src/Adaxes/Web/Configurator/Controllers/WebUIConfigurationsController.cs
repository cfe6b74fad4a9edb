/*
 * Serves the authorized api/configurations endpoints for listing, reading, creating, updating and
 * deleting web interface configurations. Reads go through the injected configuration provider.
 * Updates and deletes fetch the live directory object from the request context's configuration
 * container, then reset the provider's cache so it does not keep serving old data. Creation is
 * passed to the mediator. Before saving, auto-logon settings are rebuilt so only the fields for
 * the chosen logon type survive: SAML certificates are validated, or a reference to another
 * configuration is turned into its identifier.
 */
using Autofac;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Globalization;
using Microsoft.AspNetCore.StaticFiles;
using MediatR;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configurator.Configuration.Api;
using Daldalio.Adaxes.Web.Configurator.Configuration.Dto;
using Daldalio.Adaxes.Web.Configurator.Resources;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Configurator.Configuration.Visitors.Translation;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
	[Authorize]
	[ApiController]
	[Route("api/configurations")]
	public partial class WebUIConfigurationsController : MediatorApiController
	{
		/// <summary>
		/// Supplies the configuration container whose directory objects the delete and update
		/// endpoints modify.
		/// </summary>
		private readonly WebInterfaceRequestHandlerContext context;
		/// <summary>
		/// Source for reads; its cache is reset after each delete and update made here.
		/// </summary>
		private readonly IWebUIConfigurationProvider webUIConfigurationProvider;

		public WebUIConfigurationsController(WebInterfaceRequestHandlerContext context, IWebUIConfigurationProvider webUIConfigurationProvider)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));
			ExceptionHelper.ThrowIfNull(webUIConfigurationProvider, nameof(webUIConfigurationProvider));

			this.context = context;
			this.webUIConfigurationProvider = webUIConfigurationProvider;
		}

		[HttpGet]
		[ProducesResponseType(typeof(IList<WebInterfaceConfigurationInfoDto>), 200)]
		[ProducesResponseType(typeof(WebInterfaceConfigurationBase), 200)]
		public async Task<IActionResult> GetConfigurations([FromQuery] string configurationName)
		{
			// Without a name, the summary list is returned; with one, the full configuration is
			// returned, including hidden parts.
			if (string.IsNullOrEmpty(configurationName))
			{
				var configurations = await GetConfigurations();
				return Ok(configurations);
			}
			else
			{
				var configuration = GetConfigurationCore(configurationName);
				return Ok(configuration);
			}
		}
		[HttpDelete]
		public async Task<OperationResult> DeleteConfiguration([FromQuery] string configurationName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(configurationName, nameof(configurationName));

			// The container is fetched anew for each request, so the existence check sees the
			// current directory state.
			var container = await context.GetConfigurationContainer();
			var objects = container.GetConfiguration(configurationName);

			if (objects is null)
			{
				var noneConfigurationMessage = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, configurationName);
				throw new WebApiException(noneConfigurationMessage, System.Net.HttpStatusCode.NotFound);
			}

			// Only User configurations may be deleted; the common sign-in configuration, or any
			// other type, is refused with 403.
			if (objects.Type != WebInterfaceConfigurationType.User)
			{
				var commonSignInErrorMessage = string.Format(CultureInfo.CurrentCulture, Strings.CommonSignInCannotBeDeleted);
				throw new WebApiException(commonSignInErrorMessage, System.Net.HttpStatusCode.Forbidden);
			}

			var result = await objects.DeleteAsync();
			// The reset runs whatever result the delete returns.
			webUIConfigurationProvider.ResetCache();

			return result;
		}
		[HttpPatch]
		public async Task<OperationResult> UpdateConfiguration([FromQuery] string configurationName, [FromBody] WebInterfaceConfigurationDtoBase bodyData)
		{
			// An empty name is also reported as ArgumentNullException.
			if (string.IsNullOrEmpty(configurationName))
			{
				throw new ArgumentNullException(nameof(configurationName));
			}

			if (bodyData is null)
			{
				throw new ArgumentNullException(nameof(bodyData));
			}

			var container = await context.GetConfigurationContainer();
			var configuration = container.GetConfiguration(configurationName);

			if (configuration is null)
			{
				var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, configurationName);
				throw new WebApiException(message, System.Net.HttpStatusCode.NotFound);
			}

			// The body's Type must match the stored object's kind, and a mismatch yields 400. A
			// stored object of neither kind throws NotSupportedException.
			if (configuration is ICommonSignInConfigurationDirectoryObject commonSettings)
			{
				if (bodyData.Type == WebInterfaceConfigurationType.CommonSignIn)
				{
					// The cast assumes that a body typed CommonSignIn was bound as
					// CommonSignInConfigurationDto; otherwise it throws InvalidCastException.
					var commonSignInConfig = (CommonSignInConfigurationDto)bodyData;
					// Auto-logon settings are reduced to the fields for their logon type before
					// SetConfiguration stores them.
					commonSignInConfig.AutoLogon = PrepareAutoLoginSettingsToSave(commonSignInConfig.AutoLogon, webUIConfigurationProvider);
					var operation = await commonSettings.SetConfiguration(commonSignInConfig);
					webUIConfigurationProvider.ResetCache();
					return operation;
				}
				else
				{
					throw new WebApiException(Strings.UpdatedParametersCannotBeApplied, System.Net.HttpStatusCode.BadRequest);
				}
			}
			else if (configuration is IWebInterfaceConfigurationDirectoryObject config)
			{
				if (bodyData.Type == WebInterfaceConfigurationType.User)
				{
					var webInterfaceConfig = (WebInterfaceConfigurationDto)bodyData;
					// Same normalization as for common sign-in, applied to a User configuration's
					// auto-logon settings.
					webInterfaceConfig.AutoLogon = PrepareAutoLoginSettingsToSave(webInterfaceConfig.AutoLogon, webUIConfigurationProvider);
					var operation = await config.SetConfiguration(webInterfaceConfig);
					webUIConfigurationProvider.ResetCache();
					return operation;
				}
				else
				{
					throw new WebApiException(Strings.UpdatedParametersCannotBeApplied, System.Net.HttpStatusCode.BadRequest);
				}
			}
			else
			{
				throw new NotSupportedException();
			}
		}
		[HttpPost]
		public Task<OperationResult> CreateConfiguration(CreateWebInterfaceRequest request)
		{
			// A null request, such as one from an unbound body, is rejected before it reaches the
			// mediator.
			if (request is null)
			{
				throw new ArgumentNullException(nameof(request));
			}

			return Mediator.Send(request);
		}

		/// <summary>
		/// Builds the summary list. User configurations are read with only five properties and
		/// sorted by ascending priority, and the common sign-in entry is then appended last with
		/// priority 0.
		/// </summary>
		private async Task<IList<WebInterfaceConfigurationInfoDto>> GetConfigurations()
		{
			var container = await context.GetConfigurationContainer();
			var configObject = new List<WebInterfaceConfigurationInfoDto>();

			var objects = container.GetWebInterfaceConfigurationsDto(
				new[] { "id", "name", "enabled", "priority", "displayName" });
			if (objects is not null)
			{
				foreach (var config in objects)
				{
					string defaultDisplayName = WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(config.Id.Value);
					// A missing priority becomes 0, and a missing enabled flag counts as enabled.
					configObject.Add(
						new WebInterfaceConfigurationInfoDto(
							id: config.Id?.ToString("D", CultureInfo.InvariantCulture),
							name: config.Name,
							displayName: config.DisplayName,
							defaultDisplayName: defaultDisplayName,
							priority: config.Priority ?? default,
							enabled: config.Enabled ?? true,
							configurationType: WebInterfaceConfigurationType.User));
				}

				// OrderBy is stable, so entries with equal priorities keep the order the container
				// returned them in.
				configObject = configObject.OrderBy(o => o.Priority).ToList();
			}

			// The common sign-in entry is added even when no User configurations were returned.
			var commonSetting = container.GetCommonSignInConfiguration();
			// Only the enabled property is read; an unset value counts as enabled.
			var commonSignInConfig = (CommonSignInConfigurationDto)commonSetting.GetConfiguration(new[] { "enabled" });
			configObject.Add(
				new WebInterfaceConfigurationInfoDto(
					id: null,
					name: ((IWebInterfaceConfigurationDirectoryObjectBase)commonSetting).ConfigurationName,
					displayName: null,
					defaultDisplayName: Strings.CommonSignInDisplayName,
					priority: 0,
					enabled: commonSignInConfig.Enabled ?? true,
					configurationType: WebInterfaceConfigurationType.CommonSignIn));

			return configObject;
		}

		/// <summary>
		/// Loads one configuration with hidden items included. Both
		/// DirectoryObjectNotFoundException and a null result become a 404 WebApiException.
		/// </summary>
		private WebInterfaceConfigurationBase GetConfigurationCore(string configurationName)
		{
			WebInterfaceConfigurationBase configuration;
			try
			{
				configuration = webUIConfigurationProvider.GetConfiguration(configurationName, GetConfigurationOptions.IncludeHidden);
			}
			catch (Adaxes.Adsi.Exceptions.DirectoryObjectNotFoundException ex)
			{
				throw new WebApiException(ex.Message, System.Net.HttpStatusCode.NotFound);
			}
			if (configuration is null)
			{
				var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, configurationName);
				throw new WebApiException(message, System.Net.HttpStatusCode.NotFound);
			}
			return configuration;
		}
		/// <summary>
		/// Returns a new DTO that holds only the fields relevant to the logon type, or null for
		/// null input.
		/// </summary>
		private static AutoLogonSettingsDto PrepareAutoLoginSettingsToSave(AutoLogonSettingsDto autoLogonSettings, IWebUIConfigurationProvider webUIConfigurationProvider)
		{
			if (autoLogonSettings is null)
				return null;

			var logonType = autoLogonSettings.LogonType;
			switch (logonType)
			{
				case AutoLogonType.SignIn:
					SignInSamlSettingsDto saml = autoLogonSettings.SamlSettings;
					if (string.IsNullOrEmpty(autoLogonSettings.ConfigurationName))
					{
						// saved without configuration reference, need to validate certificates
						ValidateCertificate(saml.ProviderCertificate);
						// The SAML settings are kept whole once their provider certificate has
						// loaded.
						return new AutoLogonSettingsDto
						{
							LogonType = AutoLogonType.SignIn,
							SamlSettings = saml
						};
					}
					// when settings saved using another IdP, there is a need to save the connection ID
					else
					{
						// Here the SAML settings are dropped, and only the referenced
						// configuration's identifier is stored.
						string connectionId = GetGuidFromConfigurationName(autoLogonSettings.ConfigurationName, webUIConfigurationProvider);
						return new AutoLogonSettingsDto
						{
							LogonType = AutoLogonType.SignIn,
							ConfigurationName = connectionId
						};
					}
				case AutoLogonType.Certificate:
				case AutoLogonType.Windows:
				// Certificate, Windows and any other type keep only the logon type and the TOTP
				// settings.
				default:
					return new AutoLogonSettingsDto
					{
						LogonType = logonType,
						TotpSettings = autoLogonSettings.TotpSettings
					};
			}
		}
		/// <summary>
		/// Common sign-in keeps its name as the identifier, and a web interface configuration
		/// yields its Id as a string. Anything else, including a null lookup result, throws
		/// InvalidOperationException.
		/// </summary>
		private static string GetGuidFromConfigurationName(string configurationName, IWebUIConfigurationProvider configurationProvider)
		{
			var configurationBase = configurationProvider.GetConfiguration(configurationName, GetConfigurationOptions.None);
			string connectionId;
			if (configurationBase is CommonSignInConfiguration commonConfig)
			{
				connectionId = configurationName;
			}
			else if (configurationBase is WebInterfaceConfiguration interfaceConfig)
			{
				connectionId = interfaceConfig.Id.ToString();
			}
			else
			{
				throw new InvalidOperationException();
			}
			return connectionId;
		}
		private static void ValidateCertificate(string certificate)
		{
			try
			{
				// The certificate text is UTF-8 encoded and built only to prove that it parses;
				// the created certificate is disposed at once.
				var certificateBytes = Encoding.UTF8.GetBytes(certificate);
				using (var cer = new Daldalio.Saml.Tokens.X509RawDataKeyIdentifierClause(certificateBytes).CreateCertificate())
				{
				}
			}
			catch (Exception ex) when (ex is System.Security.Cryptography.CryptographicException || ex is ArgumentException)
			{
				// if value is not set trough code, but trough direct patch, it can be inavlid
				throw new InvalidOperationException(Strings.ErrorCanInvalidCertificate);
			}
		}
	}
}
