/*
 * Handles four MediatR requests on web interface configurations: fetch one configuration, list all
 * configurations, read the forms-and-views section of one, and update one. Reads go through the
 * configuration provider. The well-known configuration container, fetched from the directory
 * object provider, resolves names to directory objects, lists configurations and applies updates.
 * A missing configuration becomes an ItemNotFoundException, mostly with a localized message naming
 * it.
 */
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Dto;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Api;

[ServiceRegistrationAttribute(typeof(IRequestHandler<GetWebConfigurationRequest, WebInterfaceConfigurationBase>))]
[ServiceRegistrationAttribute(typeof(IRequestHandler<GetConfigsRequest, IList<WebuiConfigDto>>))]
[ServiceRegistrationAttribute(typeof(IRequestHandler<GetConfigSectionRequest<FormsAndViewsSettingsDto>, FormsAndViewsSettingsDto>))]
[ServiceRegistrationAttribute(typeof(IRequestHandler<ModifyWebConfigurationRequest, OperationResult>))]
public class WebConfigurationRequestsHandler :
    IRequestHandler<GetWebConfigurationRequest, WebInterfaceConfigurationBase>,
    IRequestHandler<GetConfigsRequest, IList<WebuiConfigDto>>,
    IRequestHandler<GetConfigSectionRequest<FormsAndViewsSettingsDto>, FormsAndViewsSettingsDto>,
    IRequestHandler<ModifyWebConfigurationRequest, OperationResult>
{
    private readonly IDirectoryObjectProvider objectProvider;
    private readonly IWebUIConfigurationProvider webConfigProvider;

    public WebConfigurationRequestsHandler(
        IDirectoryObjectProvider objectProvider,
        IWebUIConfigurationProvider webConfigProvider)
    {
        ExceptionHelper.ThrowIfNull(objectProvider, "objectProvider");
        ExceptionHelper.ThrowIfNull(webConfigProvider, "webConfigProvider");
        this.objectProvider = objectProvider;
        this.webConfigProvider = webConfigProvider;
    }

    public async Task<WebInterfaceConfigurationBase> Handle(GetWebConfigurationRequest request, CancellationToken cancellationToken)
    {
        WebInterfaceConfigurationBase config;
        // An initial request does not return the stored configuration but the built-in one its
        // directory object points to through adm-BuiltinObjectGuid. Other requests read the stored
        // configuration, bypassing the provider's cache.
        if (request.Initial)
        {
            var configContainer = await objectProvider.GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(WellKnownDirectoryObject.WebUIConfigurationContainer);
            IWebInterfaceConfigurationDirectoryObjectBase builtInConfigObj;
            // A directory-level not-found is turned into the same localized not-found error used
            // below.
            try { builtInConfigObj = configContainer.GetConfiguration(request.Id); }
            catch (DirectoryObjectNotFoundException) { throw GetNotFoundException(request.Id); }

            Guid? builtinObjectGuid = builtInConfigObj.GetPropertyValue<Guid?>("adm-BuiltinObjectGuid");
            // A configuration object with no built-in GUID cannot supply an initial configuration,
            // so the request is rejected.
            if (!builtinObjectGuid.HasValue)
                throw new InappropriateDirectoryObjectException();

            config = await webConfigProvider.GetBuiltInConfigurationAsync(builtinObjectGuid.Value);
        }
        else
        {
            config = webConfigProvider.GetConfiguration(request.Id, GetConfigurationOptions.IgnoreCache);
        }

        // Either branch may return null, and both cases end in the same not-found error.
        if (config == null)
            throw GetNotFoundException(request.Id);

        return config;
    }

    public Task<IList<WebuiConfigDto>> Handle(GetConfigsRequest request, CancellationToken cancellationToken)
    {
        return GetConfigurations();
    }

    public Task<FormsAndViewsSettingsDto> Handle(GetConfigSectionRequest<FormsAndViewsSettingsDto> request, CancellationToken cancellationToken)
    {
        WebInterfaceConfiguration config;
        // The section is read from the full configuration, which the cast requires to be a
        // WebInterfaceConfiguration. A not-found from the directory keeps its own message rather
        // than the localized one.
        try { config = (WebInterfaceConfiguration)webConfigProvider.GetConfiguration(request.ConfigName, GetConfigurationOptions.IgnoreCache); }
        catch (DirectoryObjectNotFoundException ex) { throw new ItemNotFoundException(ex.Message); }

        if (config == null)
            throw GetNotFoundException(request.ConfigName);

        // Only the forms-and-views section is returned, wrapped in a completed task.
        return Task.FromResult(config.FormsAndViews);
    }

    public Task<OperationResult> Handle(ModifyWebConfigurationRequest request, CancellationToken cancellationToken)
    {
        return UpdateConfig(request.Id, request.Config);
    }


    private Task<IWebInterfaceConfigurationDirectoryContainer> GetConfigContainer()
    {
        return objectProvider.GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(WellKnownDirectoryObject.WebUIConfigurationContainer);
    }

    private async Task<IList<WebuiConfigDto>> GetConfigurations()
    {
        var configContainer = await GetConfigContainer();

        var configs = new List<WebuiConfigDto>();

        // Only five properties are fetched per configuration, enough to build the list entries.
        var configDtos = configContainer.GetWebInterfaceConfigurationsDto(new[]
        {
            "id",
            "name",
            "enabled",
            "priority",
            "displayName",
        }, false);

        if (configDtos != null)
        {
            foreach (var dto in configDtos)
            {
                var defaultDisplayName = WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(dto.Id.Value);
                // Missing values get defaults: Priority becomes 0 and Enabled becomes true. Id is
                // formatted as a hyphenated GUID string.
                configs.Add(new WebuiConfigDto
                {
                    Id = dto.Id?.ToString("D", System.Globalization.CultureInfo.InvariantCulture),
                    Name = dto.Name,
                    DisplayName = dto.DisplayName,
                    DefaultDisplayName = defaultDisplayName,
                    Priority = dto.Priority ?? 0,
                    Enabled = dto.Enabled ?? true,
                    Type = WebInterfaceConfigurationType.WebInterface
                });
            }
            // The sort is ascending and stable, so equal priorities keep container order;
            // priorities 2, 0, 1 come out as 0, 1, 2. It runs before the common sign-in entry is
            // added, so that entry is always last.
            configs = configs.OrderBy(o => o.Priority).ToList();
        }

        // The common sign-in configuration is listed as one extra entry with no Id or display
        // name. Only its enabled state is read, and it defaults to true.
        var commonSignInConfig = configContainer.GetCommonSignInConfiguration();
        var commonSignIn = (CommonSignInConfigurationDto)commonSignInConfig.GetConfiguration(new[]
        {
            "enabled",
        }, false);
        configs.Add(new WebuiConfigDto
        {
            Name = commonSignInConfig.ConfigurationName,
            DefaultDisplayName = Strings.CommonSignInDisplayName,
            Priority = 0,
            Enabled = commonSignIn.Enabled ?? true,
            Type = WebInterfaceConfigurationType.CommonSignIn
        });
        return configs;
    }

    /// <summary>
    /// The message is formatted in the current culture with the configuration name inserted.
    /// </summary>
    private ItemNotFoundException GetNotFoundException(string configName)
    {
        return new ItemNotFoundException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, configName));
    }

    private async Task<OperationResult> UpdateConfig(string configName, WebInterfaceConfigurationDtoBase config)
    {
        var configContainer = await GetConfigContainer();

        // The named object must be a web interface configuration directory object, or a
        // NotSupportedException is thrown. The submitted configuration must be of the web
        // interface type, or an InvalidRequestException is thrown.
        var configObj = configContainer.GetConfiguration(configName);
        if (configObj == null)
            throw GetNotFoundException(configName);


        if (configObj is IWebInterfaceConfigurationDirectoryObject directoryObject)
        {
            if (config.Type == WebInterfaceConfigurationType.WebInterface)
            {
                var webconfig = (WebInterfaceConfigurationDto)config;
                // The directory object applies the DTO, and its OperationResult is returned
                // unchanged.
                return await directoryObject.SetConfiguration(webconfig);
            }
            else
            {
                throw new InvalidRequestException(Strings.UpdatedParametersCannotBeApplied);
            }
        }
        else
        {
            throw new NotSupportedException();
        }
    }
}
