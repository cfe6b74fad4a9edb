/*
 * Serves the configurator's HTTP API under api/webuiConfigs. It lists, creates, reads, updates and
 * deletes saved Web interface configurations, reads their translations, and lists or reads the
 * built-in ones. Create, single read and the action lookup are forwarded to the mediator. The
 * other endpoints work directly with the configuration container from the request context, or with
 * the configuration provider. Each delete or update that completes calls ResetCache on the
 * provider, so later reads see the change. Before saving, auto-logon settings are rebuilt: an
 * external sign-in configuration name becomes a stored identifier, or a SAML provider certificate
 * is checked by loading it. The common sign-in configuration is kept apart from configurator
 * configurations: it is appended to lists, it cannot be deleted, and it accepts only common
 * sign-in updates.
 */
namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    using System.Globalization;
    using System.Net;
    using System.Threading.Tasks;

    using Adsi.Exceptions;

    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;

    using Web.Core.AdaxesConfiguration.WebInterface;
    using Web.Core.AdaxesConfiguration.WebInterface.Api;
    using Web.Core.AdaxesConfiguration.WebInterface.Dto;
    using Web.Core.AdaxesConfiguration.WebInterface.Provider;
    using Web.Core.Common.Errors;
    using Web.Core.Controllers;
    using Web.Core.Localization;
    using Web.Core.OperationExecution;

    using Models.Utils;
    using Models.WebApp.WebInterfaceConfiguration;
    using Models.WebApp.WebInterfaceConfiguration.SignIn;

    using Configuration.Api;
    using Resources;

    /// <summary>
    /// Web UI Configurations controller.
    /// </summary>
    [ApiController]
    [Authorize]
    [Route("api/webuiConfigs")]
    public class WebuiConfigsController : MediatorApiController
    {
        /// <summary>
        /// Route segments: "saved" addresses configurations stored in the directory, and "builtIn"
        /// addresses the fixed built-in set.
        /// </summary>
        public const string SavedRoute = "saved";
        public const string BuiltInRoute = "builtIn";

        /// <summary>
        /// Request handler context.
        /// </summary>
        private readonly WebInterfaceRequestHandlerContext context;

        /// <summary>
        /// Used to read configurations for translations, built-ins and auto-logon name lookup, and
        /// to clear cached configurations after writes.
        /// </summary>
        private readonly IWebUIConfigurationProvider webUIConfigurationProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebuiConfigsController"/> class.
        /// </summary>
        /// <param name="context">The executor context.</param>
        /// <param name="webUIConfigurationProvider"></param>
        /// <exception cref="ArgumentNullException"><c>context</c> is null.</exception>
        public WebuiConfigsController(WebInterfaceRequestHandlerContext context, IWebUIConfigurationProvider webUIConfigurationProvider)
        {
            // Both dependencies are checked before any field is assigned, so a constructed
            // controller never holds a null context or provider.
            Adaxes.Utils.ExceptionHelper.ThrowIfNull(context, nameof(context));
            Adaxes.Utils.ExceptionHelper.ThrowIfNull(webUIConfigurationProvider, nameof(webUIConfigurationProvider));
            this.context = context;
            this.webUIConfigurationProvider = webUIConfigurationProvider;
        }

        #region Configurations Management

        /// <summary>
        /// Gets saved configurations.
        /// <ul>
        /// <li>In the configuration list, there should always be an item that represents The Common Sign-In Page configuration,
        /// even if this item doesn't exist in the directory.</li>
        /// </ul>
        /// </summary>
        /// <returns></returns>
        [HttpGet(SavedRoute)]
        public async Task<IList<WebuiConfigDto>> GetConfigurations()
        {
            var configurationContainer = await this.context.GetConfigurationContainer();
            var result = new List<WebuiConfigDto>();

            // Only the listed attributes are requested, which is all the list entries need. A null
            // result leaves the list empty, so only the common sign-in entry is returned.
            var configurations = configurationContainer.GetWebInterfaceConfigurationsDto(
                ["id", "name", "enabled", "priority", "displayName"], false);
            if (configurations != null)
            {
                foreach (var conf in configurations)
                {
                    var defaultDisplayName = WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(conf.Id!.Value);
                    result.Add(new WebuiConfigDto
                    {
                        Id = conf.Id.HasValue ? conf.Id.GetValueOrDefault().ToString("D", CultureInfo.InvariantCulture) : null,
                        Name = conf.Name,
                        DisplayName = conf.DisplayName,
                        DefaultDisplayName = defaultDisplayName,
                        Priority = conf.Priority.GetValueOrDefault(),
                        Enabled = conf.Enabled.GetValueOrDefault(true),
                        Type = WebInterfaceConfigurationType.Configurator,
                    });
                }

                // Sorting happens before the common sign-in entry is appended, so that entry
                // always comes last even though its priority is 0. For example, priorities 20, 5
                // and 10 come out as 5, 10, 20, then common sign-in.
                result = result.OrderBy(o => o.Priority).ToList();
            }

            // The container's common sign-in object is dereferenced without a null check and its
            // entry is added every time. That entry has no Id, priority 0, and Enabled true
            // whenever the stored attribute is unset.
            var commonSignInConfiguration = configurationContainer.GetCommonSignInConfiguration()!;
            var commonSignInConfig = (CommonSignInConfigurationDto)commonSignInConfiguration.GetConfiguration(
                ["enabled"], false);

            result.Add(new WebuiConfigDto
            {
                Name = commonSignInConfiguration.ConfigurationName,
                DefaultDisplayName = Strings.CommonSignInDisplayName,
                Priority = 0,
                Enabled = commonSignInConfig!.Enabled.GetValueOrDefault(true),
                Type = WebInterfaceConfigurationType.CommonSignIn,
            });

            return result;
        }

        /// <summary>
        /// Creates the configuration.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        [HttpPost(SavedRoute)]
        public Task<OperationResult> CreateConfiguration(CreateWebInterfaceRequest request)
        {
            return this.Mediator.Send(request);
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        [HttpGet(SavedRoute + "/{id}")]
        public Task<WebInterfaceConfigurationBase> GetConfiguration(GetWebConfigurationRequest request)
        {
            return this.Mediator.Send(request);
        }

        /// <summary>
        /// Deletes the configuration.
        /// </summary>
        /// <param name="name">The configuration name.</param>
        /// <returns>Operation result</returns>
        [HttpDelete(SavedRoute + "/{name}")]
        public async Task<OperationResult> DeleteConfiguration(string name)
        {
            // The name is required. A failure reports the parameter as "configurationName", not
            // "name".
            Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(name, "configurationName");

            var configurationContainer = await this.context.GetConfigurationContainer();
            var dirObj = configurationContainer.GetConfiguration(name);

            if (dirObj == null)
            {
                var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, name);
                throw new WebApiException(message, HttpStatusCode.NotFound);
            }

            // Only Configurator-type objects can be deleted. Any other type, such as the common
            // sign-in configuration, gets 403 Forbidden before anything is removed.
            if(dirObj.Type != WebInterfaceConfigurationType.Configurator)
            {
                var message = string.Format(CultureInfo.CurrentCulture, Strings.CommonSignInCannotBeDeleted);
                throw new WebApiException(message, HttpStatusCode.Forbidden);
            }

            var result = await dirObj.DeleteAsync();
            // The cache is cleared only after DeleteAsync completes. If the delete throws, the
            // cache is left as it was and the exception propagates.
            this.webUIConfigurationProvider.ResetCache();

            return result;
        }

        /// <summary>
        /// Updates the configuration.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="bodyData">The body data.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">name</exception>
        /// <exception cref="WebApiException"></exception>
        /// <exception cref="NotImplementedException"></exception>
        [HttpPatch(SavedRoute + "/{name}")]
        public async Task<OperationResult> UpdateConfiguration(
            [FromRoute] string name,
            [FromBody] WebInterfaceConfigurationDtoBase bodyData)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (bodyData == null)
            {
                throw new ArgumentNullException(nameof(bodyData));
            }

            var configurationContainer = await this.context.GetConfigurationContainer();
            // The stored object is looked up by route name. The body's Type must match that
            // object's kind, not merely name a valid kind.
            var directoryObject = configurationContainer.GetConfiguration(name);
            if(directoryObject == null)
            {
                var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, name);
                throw new WebApiException(message, HttpStatusCode.NotFound);
            }

            // The common sign-in check runs first. Each kind accepts only a body of its own type,
            // and a mismatch such as a Configurator body sent to the common sign-in object gives
            // 400 Bad Request.
            if (directoryObject is ICommonSignInConfigurationDirectoryObject commonSignInObject)
            {
                if (bodyData.Type == WebInterfaceConfigurationType.CommonSignIn)
                {
                    var commonSignInConfig = (CommonSignInConfigurationDto)bodyData;
                    // Auto-logon settings are rebuilt before saving. A missing or invalid SAML
                    // certificate, or an unresolvable sign-in configuration name, throws here, and
                    // nothing is written.
                    commonSignInConfig.AutoLogon = PrepareAutoLoginSettingsToSave(commonSignInConfig.AutoLogon, this.webUIConfigurationProvider);

                    var res = await commonSignInObject.SetConfiguration(commonSignInConfig);
                    this.webUIConfigurationProvider.ResetCache();
                    return res;
                }
                
                throw new WebApiException(Strings.UpdatedParametersCannotBeApplied, HttpStatusCode.BadRequest);
            }

            if (directoryObject is IWebInterfaceConfigurationDirectoryObject configurationObject)
            {
                if (bodyData.Type == WebInterfaceConfigurationType.Configurator)
                {
                    WebInterfaceConfigurationDto configuration = (WebInterfaceConfigurationDto)bodyData;
                    configuration.AutoLogon = PrepareAutoLoginSettingsToSave(configuration.AutoLogon, this.webUIConfigurationProvider);

                    var res = await configurationObject.SetConfiguration(configuration);
                    this.webUIConfigurationProvider.ResetCache();
                    return res;
                }

                throw new WebApiException(Strings.UpdatedParametersCannotBeApplied, HttpStatusCode.BadRequest);
            }

            // This is reached only when the stored object is neither a common sign-in nor a Web
            // interface configuration object.
            throw new NotImplementedException();
        }

        #endregion

        #region Configuration Translations

        /// <summary>
        /// Gets the configuration translation.
        /// </summary>
        /// <param name="name">The configuration name.</param>
        /// <param name="language">The language.</param>
        /// <param name="includeDefaultValues">if set to <c>true</c> [include default values].</param>
        /// <returns>
        /// Configuration resource items.
        /// </returns>
        /// <exception cref="ArgumentNullException">name</exception>
        /// <exception cref="ArgumentNullException">language</exception>
        /// <exception cref="WebApiException"></exception>
        [HttpGet(SavedRoute + "/{name}/translations")]
        public ResourceItemDto[] GetTranslation(string name, string language, bool includeDefaultValues = false)
        {
            Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(language, nameof(language));
            
            // A missing configuration becomes a 404 through GetConfigurationCore, with
            // replacements applied to the loaded configuration.
            var configuration = this.GetConfigurationCore(name);

            // A null here means the configuration has no items for this language. The code then
            // falls back to the default translation's keys with no values.
            Translation? lngTranslation = configuration.Translations[language];
            //if there is not translation for required language
            //will return default items
            if (lngTranslation == null)
            {
                // In this branch every item has null value and comment. The default value is
                // included only when includeDefaultValues is true. The array is sized to the
                // default item count and filled in enumeration order.
                var defTranslation = configuration.Translations.DefaultTranslation;
                var items = new ResourceItemDto[defTranslation.Items.Count];
                int i = 0;
                foreach (var kv in defTranslation.Items)
                {
                    if(includeDefaultValues)
                    {
                        items[i] = new ResourceItemDto(kv.Value.Key, null, null, kv.Value.DefaultValue);
                    }
                    else
                    {
                        items[i] = new ResourceItemDto(kv.Value.Key, null, null, null);
                    }
                    ++i;
                }

                return items;
            }

            List<ResourceItemDto> result = new(lngTranslation.Items.Count);
            // The loop walks the default translation's keys, not the language's, so the output has
            // exactly the default keys. Language items whose keys are not among them are dropped.
            // For example, default {A, B} and language {B, C} give A with no value, B with the
            // language value and comment, and no C.
            foreach (var kv in configuration.Translations.DefaultTranslation.Items)
            {
                ResourceItemDto? tItem;
                string? value = null;
                string? comment = null;
                string? defaultValue = kv.Value.DefaultValue;
                if (lngTranslation.Items.TryGetValue(kv.Key, out tItem))
                {
                    value = tItem.Value;
                    comment = tItem.Comment;
                    // The language item's default value overrides the default translation's only
                    // when it is non-null. A null keeps the default translation's value.
                    if (tItem.DefaultValue != null)
                    {
                        defaultValue = tItem.DefaultValue;
                    }
                }

                if(includeDefaultValues)
                {
                    result.Add(new ResourceItemDto(kv.Value.Key, value, comment, defaultValue));
                }
                else
                {
                    result.Add(new ResourceItemDto(kv.Value.Key, value, comment, null));
                }
            }

            return result.ToArray();
        }
        #endregion

        /// <summary>
        /// Gets the configuration core.
        /// </summary>
        /// <param name="configurationName">Name of the configuration.</param>
        /// <returns></returns>
        /// <exception cref="WebApiException"></exception>
        private WebInterfaceConfigurationBase GetConfigurationCore(string configurationName)
        {
            WebInterfaceConfigurationBase? configuration;
            try
            {
                // A DirectoryObjectNotFoundException is turned into a 404 that keeps its message.
                // A null result is also a 404, with a localized message naming the configuration.
                configuration = this.webUIConfigurationProvider.GetConfiguration(configurationName, GetConfigurationOptions.ApplyReplacements);
            }
            catch(DirectoryObjectNotFoundException ex)
            {
                throw new WebApiException(ex.Message, HttpStatusCode.NotFound);
            }

            if (configuration == null)
            {
                var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, configurationName);
                throw new WebApiException(message, HttpStatusCode.NotFound);
            }

            return configuration;
        }

        #region Configurations Built-In

        /// <summary>
        /// The route literal equals SavedRoute followed by "/{name}/hasAction". The lookup itself
        /// is done by the mediator handler.
        /// </summary>
        [HttpPost("saved/{name}/hasAction")]
        public Task<bool> FindActionNameInConfigurations(HasActionInConfigRequest request)
        {
            return this.Mediator.Send(request);
        }

        /// <summary>
        /// Gets the built in configurations.
        /// <ul>
        /// <li>In the configuration list there should always be an item that represents The Common Sign-In Page configuration,
        /// even if this item doesn't exist in the directory and has the type CommonSignInPage.</li>
        /// </ul>
        /// </summary>
        /// <param name="configurationId">The configuration identifier.</param>
        /// <returns>List of configurations.</returns>
        [HttpGet(BuiltInRoute)]
        public Task<IList<WebuiConfigDto>> GetBuiltInConfigurations([FromQuery] string? configurationId)
        {
            // The list is built from constants without a directory lookup. Administrator, Help
            // Desk, Self-Service and Common Sign-In get priorities 0, 10, 20 and 30 in that order.
            // Each Name is the built-in id in "D" format, and only the last entry has type
            // CommonSignIn.
            IList<WebuiConfigDto> allConfigs = new List<WebuiConfigDto>();
            int displayOrder = 0;
            //Administrator
            allConfigs.Add(new WebuiConfigDto 
            { 
                Name = Adaxes.Management.WebInterfaceConstants.AdminBuiltInConfigurationId.ToString("D"),
                DisplayName = Resources.Strings.BuiltInAdministratorDisplayName,
                Priority = displayOrder,
                Enabled = true,
                Type = WebInterfaceConfigurationType.Configurator,
            });
            displayOrder += 10;
            //HelpDesk
            allConfigs.Add(new WebuiConfigDto 
            { 
                Name = Adaxes.Management.WebInterfaceConstants.HelpDeskBuiltInConfigurationId.ToString("D"),
                DisplayName = Resources.Strings.BuiltInHelpDeskDisplayName,
                Priority = displayOrder,
                Enabled = true,
                Type = WebInterfaceConfigurationType.Configurator,
            });
            displayOrder += 10;
            //Self-service
            allConfigs.Add(new WebuiConfigDto 
            { 
                Name = Adaxes.Management.WebInterfaceConstants.SelfServiceBuiltInConfigurationId.ToString("D"),
                DisplayName = Resources.Strings.BuiltInSelfServiceDisplayName,
                Priority = displayOrder,
                Enabled = true,
                Type = WebInterfaceConfigurationType.Configurator,
            });
            displayOrder += 10;
            //Common Sign-In
            allConfigs.Add(new WebuiConfigDto 
            { 
                Name = Adaxes.Management.WebInterfaceConstants.CommonSignInPageBuiltInConfigurationId.ToString("D"),
                DisplayName = Resources.Strings.BuiltInCommonSignInDisplayName,
                Priority = displayOrder,
                Enabled = true,
                Type = WebInterfaceConfigurationType.CommonSignIn,
            });

            return Task.FromResult(allConfigs);
        }

        /// <summary>
        /// Gets the built in configuration.
        /// </summary>
        /// <param name="id">Configuration id.</param>
        /// <returns>Web UI configuration</returns>
        /// <exception cref="ItemNotFoundException"></exception>
        [HttpGet(BuiltInRoute + "/{id}")]
        public async Task<WebInterfaceConfigurationBase> GetBuiltInConfiguration([FromRoute] string id)
        {
            WebInterfaceConfigurationBase? configuration;
            try
            {
                // new Guid(id) throws FormatException for text that is not a GUID, and that
                // exception is not caught here. A not-found directory object or a null result is
                // reported as ItemNotFoundException.
                configuration = await this.webUIConfigurationProvider.GetBuiltInConfigurationAsync(new Guid(id));
            }
            catch (DirectoryObjectNotFoundException ex)
            {
                throw new ItemNotFoundException(ex.Message);
            }

            if (configuration == null)
            {
                var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, id);
                throw new ItemNotFoundException(message);
            }

            return configuration;
        }

        #endregion

        /// <summary>
        /// This returns a new DTO holding only the fields that belong to the chosen logon type, or
        /// null for null input. A non-external type keeps LogonType and TotpSettings. An external
        /// type keeps either a resolved ConfigurationName or validated SamlSettings, never both,
        /// and drops TotpSettings.
        /// </summary>
        private static AutoLogonSettingsDto? PrepareAutoLoginSettingsToSave(AutoLogonSettingsDto? autoLogonSettings, IWebUIConfigurationProvider configurationProvider)
        {
            if (autoLogonSettings == null)
            {
                return null;
            }

            if (autoLogonSettings.LogonType != AutoLogonType.ExternalConfigurationSignIn)
            {
                return new AutoLogonSettingsDto
                {
                    LogonType = autoLogonSettings.LogonType,
                    TotpSettings = autoLogonSettings.TotpSettings
                };
            }

            var newAutoLogonSettings = new AutoLogonSettingsDto
            {
                LogonType = AutoLogonType.ExternalConfigurationSignIn
            };

            // A non-empty configuration name takes precedence. The name is converted to the stored
            // identifier, and any SAML settings sent alongside it are discarded.
            if (!string.IsNullOrEmpty(autoLogonSettings.ConfigurationName))
            {
                var configurationGuid = GetGuidFromConfigurationName(autoLogonSettings.ConfigurationName, configurationProvider);
                newAutoLogonSettings.ConfigurationName = configurationGuid;
                return newAutoLogonSettings;
            }

            // With no configuration name, the SAML settings are used. The provider certificate is
            // loaded first, and a load failure throws InvalidOperationException, which stops the
            // save.
            var samlSettings = autoLogonSettings.SamlSettings;
            ValidateCertificate(samlSettings.ProviderCertificate);
            newAutoLogonSettings.SamlSettings = samlSettings;

            return newAutoLogonSettings;
        }

        /// <summary>
        /// A common sign-in configuration is stored by its name unchanged, and a Web interface
        /// configuration by its Id text. Any other result, including null, throws
        /// InvalidOperationException because the type patterns never match null.
        /// </summary>
        private static string GetGuidFromConfigurationName(string configurationName, IWebUIConfigurationProvider configurationProvider)
        {
            var configuration = configurationProvider.GetConfiguration(configurationName, GetConfigurationOptions.None);

            switch (configuration)
            {
                case CommonSignInConfiguration:
                    return configurationName;
                case WebInterfaceConfiguration config:
                    return config.Id.ToString()!;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The certificate in the configuration parameters is stored in Base64 as a string.
        /// The certificate must be valid for a given configuration to be saved successfully.
        /// </summary>
        /// <param name="certificate"></param>
        /// <exception cref="InvalidOperationException"></exception>
        private static void ValidateCertificate(string certificate)
        {
            try
            {
                // The string is passed as UTF-8 bytes and read as the service's SAML sign-in reads
                // it: Base64 text, with or without PEM armour.
                var certificateBytes = System.Text.Encoding.UTF8.GetBytes(certificate);
                // The certificate is created only to prove that it loads and is disposed at the
                // end of the block. Only success or failure matters to the caller.
                using var loadedCert = new Daldalio.Saml.Tokens.X509RawDataKeyIdentifierClause(certificateBytes).CreateCertificate();
            }
            catch (Exception ex) when (ex is System.Security.Cryptography.CryptographicException || ex is ArgumentException)
            {
                // Only CryptographicException and a missing or empty certificate are converted here;
                // other exceptions from the loader propagate unchanged.
                throw new InvalidOperationException(Strings.ErrorCanInvalidCertificate);
            }
        }
    }
}
