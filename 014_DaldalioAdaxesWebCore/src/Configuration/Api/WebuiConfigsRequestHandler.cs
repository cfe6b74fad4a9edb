/*
 * Handles three mediator requests over WebUI configurations: listing them, reading the Forms and
 * Views section of one, and updating one. Listing and update both start from the well-known
 * configuration container fetched through the directory object provider. The section read goes
 * through the WebUI configuration provider and skips its cache. A missing configuration surfaces
 * as ItemNotFoundException on both the read and the update paths.
 */
using System.Globalization;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Configuration.Api
{
    /// <summary>
    /// Each registration maps one implemented handler interface to this class, so one type answers
    /// all three requests.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetConfigsRequest,IList<WebuiConfigDto>>))]
    [ServiceRegistration(typeof(IRequestHandler<GetConfigSectionRequest<FormsAndViewsSettingsDto>, FormsAndViewsSettingsDto>))]
    [ServiceRegistration(typeof(IRequestHandler<PatchConfigRequest, OperationResult>))]
    public class WebuiConfigsRequestHandler : 
        IRequestHandler<GetConfigsRequest, IList<WebuiConfigDto>>,
        IRequestHandler<GetConfigSectionRequest<FormsAndViewsSettingsDto>, FormsAndViewsSettingsDto>,
        IRequestHandler<PatchConfigRequest, OperationResult>
    {
        private readonly IDirectoryObjectProvider objectProvider;
        private readonly IWebUIConfigurationProvider webUIConfigurationProvider;

        public WebuiConfigsRequestHandler(
            IDirectoryObjectProvider objectProvider, 
            IWebUIConfigurationProvider webUIConfigurationProvider)
        {
            ExceptionHelper.ThrowIfNull(objectProvider, nameof(objectProvider));
            ExceptionHelper.ThrowIfNull(webUIConfigurationProvider, nameof(webUIConfigurationProvider));

            this.objectProvider = objectProvider;
            this.webUIConfigurationProvider = webUIConfigurationProvider;
        }

        /// <inheritdoc />
        public Task<IList<WebuiConfigDto>> Handle(
            GetConfigsRequest request,
            CancellationToken cancellationToken)
        {
            return GetConfigurations();
        }

        /// <inheritdoc />
        public Task<FormsAndViewsSettingsDto> Handle(
            GetConfigSectionRequest<FormsAndViewsSettingsDto> request,
            CancellationToken cancellationToken)
        {
            WebInterfaceConfiguration? screenConfiguration;
            try
            {
                // The cast assumes a WebInterfaceConfiguration comes back for this name, and
                // IgnoreCache asks for a read that bypasses the cache.
                screenConfiguration = (WebInterfaceConfiguration)webUIConfigurationProvider.GetConfiguration(
                    request.ConfigName, GetConfigurationOptions.IgnoreCache);
            }
            catch (DirectoryObjectNotFoundException e)
            {
                // The directory lookup failure is turned into the API's not-found exception and
                // keeps the directory's message.
                throw new ItemNotFoundException(e.Message);
            }

            // A null result, as opposed to a thrown lookup error, gets the localized not-found
            // message naming the configuration.
            if (screenConfiguration == null)
            {
                throw GetNotFoundException(request.ConfigName);
            }

            return Task.FromResult(screenConfiguration.FormsAndViews);
        }

        /// <inheritdoc />
        public Task<OperationResult> Handle(
            PatchConfigRequest request,
            CancellationToken cancellationToken)
        {
            return UpdateConfig(request.ConfigName, request.Config);
        }

        private Task<IWebInterfaceConfigurationDirectoryContainer> GetConfigContainer()
        {
            return objectProvider.GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(
                WellKnownDirectoryObject.WebUIConfigurationContainer);
        }

        /// <summary>
        /// Only five attributes are requested per configuration, which is all the DTO mapping below
        /// reads.
        /// </summary>
        private async Task<IList<WebuiConfigDto>> GetConfigurations()
        {
            var configContainer = await GetConfigContainer();
            var result = new List<WebuiConfigDto>();
            var configs = configContainer.GetWebInterfaceConfigurationsDto(
                new[]
                {
                    "id",
                    "name",
                    "enabled",
                    "priority",
                    "displayName"
                });

            // When the container returns null, the list holds only the common sign-in entry.
            if (configs != null)
            {
                foreach (var config in configs)
                {
                    var defaultDisplayName = WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(
                        config.Id.Value);

                    // A missing priority becomes 0 and a missing enabled flag counts as enabled;
                    // the Id is written as a hyphenated GUID in invariant culture.
                    result.Add(
                        new WebuiConfigDto
                        {
                            Id = config.Id?.ToString("D", CultureInfo.InvariantCulture),
                            Name = config.Name,
                            DisplayName = config.DisplayName,
                            DefaultDisplayName = defaultDisplayName,
                            Priority = config.Priority.GetValueOrDefault(),
                            Enabled = config.Enabled.GetValueOrDefault(true),
                            Type = WebInterfaceConfigurationType.WebUI
                        });
                }
                // OrderBy is stable, so equal priorities keep the container's order; for example,
                // priorities 2, 0, 1 come out as 0, 1, 2.
                result = result.OrderBy(o => o.Priority).ToList();
            }

            // The sign-in entry is added after sorting, so it is always last despite its priority
            // 0, and it has no Id or DisplayName.
            var commonSignInConfig = configContainer.GetCommonSignInConfiguration();
            var commonSignInConfigDto = (CommonSignInConfigurationDto)commonSignInConfig.GetConfiguration(
                new[] { "enabled" });
            
            result.Add(new WebuiConfigDto
            {
                Name = commonSignInConfig.ConfigurationName,
                DefaultDisplayName = Strings.CommonSignInDisplayName,
                Priority = 0,
                Enabled = commonSignInConfigDto.Enabled.GetValueOrDefault(true),
                Type = WebInterfaceConfigurationType.CommonSignIn
            });
            
            return result;
        }

        /// <summary>
        /// The message is formatted with the current culture, so it follows the request's
        /// localization.
        /// </summary>
        private ItemNotFoundException GetNotFoundException(string configName)
        {
            return new ItemNotFoundException(string.Format(
                CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, configName));
        }

        /// <summary>
        /// An update is applied only when the stored configuration is a directory-backed object and
        /// the incoming DTO type is WebUI. Other DTO types are rejected as invalid requests, and
        /// any other stored kind raises NotSupportedException.
        /// </summary>
        private async Task<OperationResult> UpdateConfig(
            string configName, WebInterfaceConfigurationDtoBase config)
        {
            var configContainer = await GetConfigContainer();
            var currentConfig = configContainer.GetConfiguration(configName);

            if (currentConfig == null)
            {
                throw GetNotFoundException(configName);
            }

            if (currentConfig is IWebInterfaceConfigurationDirectoryObject ldapObject)
            {
                if (config.Type == WebInterfaceConfigurationType.WebUI)
                {
                    // The cast relies on a WebUI-typed DTO being a WebInterfaceConfigurationDto;
                    // the operation result comes straight from SetConfiguration.
                    var webUiConfig = (WebInterfaceConfigurationDto)config;
                    return await ldapObject.SetConfiguration(webUiConfig);
                }

                throw new InvalidRequestException(Strings.UpdatedParametersCannotBeApplied);
            }

            throw new NotSupportedException();
        }
    }
}
