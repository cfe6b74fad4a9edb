/*
 * Wraps the container of web interface configurations and turns its objects into typed wrappers or
 * DTOs. Lookups by name go through GetConfiguration, which returns null for a missing object and
 * picks the wrapper by the adaptee's type. CreateWebInterfaceConfigurationAsync builds on it: it
 * rejects an existing name, loads a prototype DTO from a built-in or a named configuration,
 * creates a child object and writes the adjusted prototype into it. Configurator settings are read
 * from and written back to ConfiguratorConfig.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Adsi = Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebInterface
{
    [ServiceRegistration(typeof(IWebInterfaceConfigurationDirectoryContainer))]
    public class WebInterfaceConfigurationDirectoryContainer
        : AdaxesConfigurationObject<IAdmWebInterfaceConfigurationContainer>,
            IWebInterfaceConfigurationDirectoryContainer
    {
        public WebInterfaceConfigurationDirectoryContainer(IAdmTop admTop, AdmTopAdapterContext context)
            : base(admTop, context)
        {
        }

        /// <summary>
        /// Gets web interface configuration with the given name.
        /// </summary>
        /// <param name="configurationName">Configuration name.</param>
        /// <returns>
        /// <see cref="ICommonSignInConfigurationDirectoryObject"/> if configuration with given name is common sign in configuration.
        /// <see cref="IWebInterfaceConfigurationDirectoryObject"/> if configuration with given name is interface configuration.
        /// </returns>
        public IWebInterfaceConfigurationDirectoryObjectBase GetConfiguration(string configurationName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(configurationName, nameof(configurationName));

            IAdmTop admConfigObject;
            try
            {
                admConfigObject = Adaptee.GetConfig(configurationName);
            }
            catch (Exception ex)
            {
                // Exceptions are normalized first so a missing configuration can be recognised by
                // type; not-found becomes null, letting callers test for existence, and any other
                // error is thrown in its normalized form.
                var convertedEx = Context.AdsiConvert.NormalizeException(ex);
                if (convertedEx is Adsi.Exceptions.DirectoryObjectNotFoundException)
                {
                    return null;
                }

                throw convertedEx;
            }

            return CreateConfiguration(admConfigObject);

            IWebInterfaceConfigurationDirectoryObjectBase CreateConfiguration(IAdmTop admConfiguration)
            {
                // The adaptee's type decides the wrapper: an IAdmCommonSignInConfiguration gets
                // the sign-in wrapper, any other object the web interface wrapper.
                if (admConfiguration is IAdmCommonSignInConfiguration)
                {
                    return Context.ObjectCreator
                        .Create<ICommonSignInConfigurationDirectoryObject>(admConfiguration, Context);
                }

                return Context.ObjectCreator
                    .Create<IWebInterfaceConfigurationDirectoryObject>(admConfiguration, Context);
            }
        }

        /// <summary>
        /// Gets all web interface configurations (excluding common sign in configuration).
        /// </summary>
        public WebInterfaceConfigurationDto[] GetWebInterfaceConfigurationsDto(string[] elements, bool includeReferencedObjects)
        {
            // The JSON comes from the container itself, so one call returns the serialized
            // configurations, deserialized together as an array.
            IAdmConfigObjectJson admConfigurationContainer = GetAdapteeAs<IAdmConfigObjectJson>();

            WebInterfaceConfigJsonParams? parameters = null;
            // For example elements = null with includeReferencedObjects = false leaves parameters
            // null and ToJson gets null; elements = ["x"] with false sends Elements set and
            // IncludeReferencedObjects false.
            if (elements?.Length > 0 || includeReferencedObjects)
            {
                parameters = new WebInterfaceConfigJsonParams
                {
                    Elements = elements,
                    IncludeReferencedObjects = includeReferencedObjects
                };
            }

            string json = admConfigurationContainer.ToJson(parameters?.ToJson());

            WebInterfaceConfigurationDto[] webInterfaceConfigurations = JsonSerializationHelper
                .Deserialize<WebInterfaceConfigurationDto[]>(json, Context.Service.Version);
            return webInterfaceConfigurations;
        }

        /// <summary>
        /// Gets builtin web interface configuration with the given name. Special case for WebInterface configuration 
        /// 'manipulations' with REST API.
        /// </summary>
        /// <returns>DTO object that contains configuration propeties.</returns>
        public WebInterfaceConfigurationDtoBase GetBuiltInConfigurationDto(Guid builtinConfigId)
        {
            var admConfigurationContainer = GetAdapteeAs<IAdmConfigObjectJson>();

            // The container's JSON call is narrowed to a single built-in configuration chosen by
            // its id.
            WebInterfaceConfigContainerJsonParams parameters = new()
            {
                BuiltinConfigId = builtinConfigId
            };

            string json;
            try
            {
                   json = admConfigurationContainer.ToJson(parameters.ToJson());
            }
            catch (Exception ex)
            {
                // Same handling as in GetConfiguration: an unknown built-in id yields null, and
                // other errors are rethrown normalized.
                var convertedEx = Context.AdsiConvert.NormalizeException(ex);
                if (convertedEx is Adsi.Exceptions.DirectoryObjectNotFoundException)
                {
                    return null;
                }

                throw convertedEx;
            }

            WebInterfaceConfigurationDtoBase builtinConfigurationDto = JsonSerializationHelper
                .Deserialize<WebInterfaceConfigurationDtoBase>(json, Context.Service.Version);

            return builtinConfigurationDto;
        }

        /// <summary>
        /// Gets common sign in configuration.
        /// </summary>
        public ICommonSignInConfigurationDirectoryObject? GetCommonSignInConfiguration()
        {
            IAdmCommonSignInConfiguration? signInConfiguration = Adaptee.GetCommonSignInConfig();
            // A null from the adaptee is returned as null rather than wrapped.
            return signInConfiguration == null
                ? null
                : Context.ObjectCreator.Create<ICommonSignInConfigurationDirectoryObject>(
                    signInConfiguration, Context);
        }

        /// <inheritdoc />
        public IWebInterfaceConfigurationDirectoryObject[] GetWebInterfaceConfigurations()
        {
            // Each configuration the adaptee returns is wrapped as a web interface configuration,
            // keeping the adaptee's order.
            return Array.ConvertAll(
                Adaptee.GetAllWebInterfaceConfigs(),
                configuration => Context.ObjectCreator
                    .Create<IWebInterfaceConfigurationDirectoryObject>(configuration, Context));
        }

        public Task<OperationResult> CreateWebInterfaceConfigurationAsync(
            string name, string prototypeConfigId, string displayName, string description, int priority, bool enabled)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));
            ExceptionHelper.ThrowIfNullOrEmpty(prototypeConfigId, nameof(prototypeConfigId));

            // The existence check reuses GetConfiguration, so any object with this name, the
            // common sign-in configuration included, blocks creation with 400 Bad Request.
            if (GetConfiguration(name) != null)
            {
                throw new WebApiException(
                    Strings.CantCreateExistingConfiguration, System.Net.HttpStatusCode.BadRequest);
            }

            WebInterfaceConfigurationDto? prototypeConfigDto = null;

            //get read-only configurations
            if (Guid.TryParse(prototypeConfigId, out var guid) &&
                (guid == WebInterfaceConstants.HelpDeskBuiltInConfigurationId ||
                 guid == WebInterfaceConstants.SelfServiceBuiltInConfigurationId ||
                 guid == WebInterfaceConstants.AdminBuiltInConfigurationId))
            {
                // Built-in prototypes are read by GUID and cast to the web interface DTO; for
                // example a prototypeConfigId equal to the help desk built-in id takes this
                // branch, while any other GUID or a non-GUID string is looked up by name.
                prototypeConfigDto = (WebInterfaceConfigurationDto)GetBuiltInConfigurationDto(guid);
            }
            else
            {
                // The as cast yields null both when no configuration has this name and when the
                // name belongs to the common sign-in configuration, so both cases end in the 404
                // below.
                IWebInterfaceConfigurationDirectoryObject prototypeConfig =
                    GetConfiguration(prototypeConfigId) as IWebInterfaceConfigurationDirectoryObject;

                IWebInterfaceConfigurationDtoReader? reader
                    = (IWebInterfaceConfigurationDtoReader?)prototypeConfig;
                if (reader == null)
                {
                    throw new WebApiException(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Strings.ErrorWebUIConfigNotExistTemplate, prototypeConfigId),
                        System.Net.HttpStatusCode.NotFound);
                }

                // Null elements and false read the prototype as a plain DTO without referenced
                // objects.
                prototypeConfigDto = (WebInterfaceConfigurationDto)reader.GetConfiguration(null, false);
            }

            // The new object is created as an adm-WebUITypeConfiguration child of this container
            // under the requested name before any settings are written to it.
            IWebInterfaceConfigurationDirectoryObject configToCreate =
                As<IDirectoryContainer>().CreateHere(name, "adm-WebUITypeConfiguration")
                    .As<IWebInterfaceConfigurationDirectoryObject>();

            // The prototype DTO itself is edited and becomes the new configuration's content; Id
            // and Name are cleared so the prototype's identity isn't serialized into the new
            // object.
            WebInterfaceConfigurationDto webInterfaceDto = prototypeConfigDto;

            webInterfaceDto.Id = null;
            webInterfaceDto.Name = null;
            // A null or empty display name or description becomes string.Empty, so the prototype's
            // values are not kept; priority and enabled always come from the arguments.
            webInterfaceDto.DisplayName = !string.IsNullOrEmpty(displayName) ? displayName : string.Empty;
            webInterfaceDto.Description = !string.IsNullOrEmpty(description) ? description : string.Empty;
            webInterfaceDto.Priority = priority;
            webInterfaceDto.Enabled = enabled;
            // SAML settings are kept only when auto logon uses SAML; for any other logon type they
            // are removed before saving.
            if (webInterfaceDto.AutoLogon != null
                && webInterfaceDto.AutoLogon.LogonType != Models.WebApp.WebInterfaceConfiguration.SignIn.AutoLogonType.Saml)
            {
                webInterfaceDto.AutoLogon.SamlSettings = null;
            }
            // The new object's SetConfiguration serializes the DTO against the service version and
            // writes it through FromJsonAsync.
            return configToCreate.SetConfiguration(webInterfaceDto);
        }

        /// <summary>
        /// Gets Configurator settings.
        /// </summary>
        /// <returns>Configurator settings.</returns>
        public WebInterfaceConfiguratorSettings GetConfiguratorSettings()
        {
            return new WebInterfaceConfiguratorSettings(Adaptee.ConfiguratorConfig.AutoLogonEnabled);
        }

        /// <inheritdoc />
        public async Task<OperationResult> SetConfiguratorSettings(WebInterfaceConfiguratorSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            IAdmWebInterfaceConfigurationContainer config = Adaptee;

            // The settings object is read, changed and assigned back to ConfiguratorConfig before
            // SetInfoAsync is awaited, so the adaptee holds the change when SetInfoAsync runs.
            IAdmWebInterfaceConfiguratorSettings configuratorSettings = config.ConfiguratorConfig;
            configuratorSettings.AutoLogonEnabled = settings.IsAutologonEnabled;

            config.ConfiguratorConfig = configuratorSettings;

            return await SetInfoAsync();
        }
    }
}
