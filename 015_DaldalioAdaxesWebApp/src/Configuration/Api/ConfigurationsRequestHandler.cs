/*
 * Answers a data-less MediatR request with the web interface configurations the current request
 * may use. Handle loads the well-known configuration container and takes its configurations.
 * CreateAvailableWebUITypes runs each one through GetWebUITypeAvailability, maps the ones that
 * pass with CreateConfigurationInfo, and sorts the result by priority and then by display name.
 * Availability is checked in a fixed order (enabled flag, web-server restriction, user
 * restriction), and the first check that fails decides the outcome. Each configuration object is
 * read twice: once with referenced objects for the access checks, and once with only the fields
 * needed to build the DTO.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Api;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;

[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<IList<WebuiConfigDto>>, IList<WebuiConfigDto>>))]
public class ConfigurationsRequestHandler : IRequestHandler<GetEmptyRequest<IList<WebuiConfigDto>>, IList<WebuiConfigDto>>
{
    /// <summary>
    /// Names the check that rejected a configuration; callers act only on Available and drop every
    /// other value.
    /// </summary>
    private enum WebUITypeAvailability
    {
        Available,
        Disabled,
        NotAllowedOnCurrentComputer,
        NotAllowedForAuthenticatedUser,
        DenyAccessForAllUsers
    }

    private readonly IWebUIConfigurationAvailabilityChecker availabilityChecker;

    private readonly AppHttpRequestState requestState;

    private readonly IDirectoryObjectProvider objectProvider;

    public ConfigurationsRequestHandler(
        IWebUIConfigurationAvailabilityChecker availabilityChecker,
        AppHttpRequestState requestState,
        IDirectoryObjectProvider objectProvider)
    {
        ExceptionHelper.ThrowIfNull(availabilityChecker, nameof(availabilityChecker));
        ExceptionHelper.ThrowIfNull(requestState, nameof(requestState));
        ExceptionHelper.ThrowIfNull(objectProvider, nameof(objectProvider));

        this.availabilityChecker = availabilityChecker;
        this.requestState = requestState;
        this.objectProvider = objectProvider;
    }

    /// <summary>
    /// The request carries no parameters, so the result depends only on the stored configurations
    /// and the caller held in the per-request state.
    /// </summary>
    public async Task<IList<WebuiConfigDto>> Handle(GetEmptyRequest<IList<WebuiConfigDto>> request, CancellationToken cancellationToken)
    {
        var configuration = await this.objectProvider
            .GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(WellKnownDirectoryObject.WebUIConfigurationContainer);

        var configurations = configuration.GetWebInterfaceConfigurations();
        return CreateAvailableWebUITypes(configurations);
    }

    private List<WebuiConfigDto> CreateAvailableWebUITypes(IWebInterfaceConfigurationDirectoryObject[] configurations)
    {
        ExceptionHelper.ThrowIfNull(configurations, nameof(configurations));
        // The list is sized for the case where every configuration passes, which avoids regrowing
        // it.
        var availableWebUITypes = new List<WebuiConfigDto>(configurations.Length);
        foreach (IWebInterfaceConfigurationDirectoryObject configurationDirectoryObject in configurations)
        {
            WebUITypeAvailability availability = GetWebUITypeAvailability(configurationDirectoryObject);
            if (availability == WebUITypeAvailability.Available)
            {
                WebuiConfigDto webUIType = CreateConfigurationInfo(configurationDirectoryObject);
                availableWebUITypes.Add(webUIType);
            }
        }

        // Sorts by ascending priority, breaking ties by display name ordinally and ignoring case.
        // For example, (2, "Zeta"), (1, "beta") and (1, "Alpha") end up ordered as Alpha, beta,
        // Zeta.
        availableWebUITypes.Sort((webUIType1, webUIType2) =>
        {
            if (webUIType1.Priority != webUIType2.Priority)
            {
                return webUIType1.Priority.CompareTo(webUIType2.Priority);
            }

            return StringComparer.OrdinalIgnoreCase.Compare(webUIType1.DisplayName, webUIType2.DisplayName);
        });

        return availableWebUITypes;
    }

    /// <summary>
    /// Returns the first reason that rejects the configuration, so a disabled configuration is
    /// reported as Disabled even if the access checks would also fail. Throws if the object is
    /// null.
    /// </summary>
    private WebUITypeAvailability GetWebUITypeAvailability(IWebInterfaceConfigurationDirectoryObject configDirectoryObject)
    {
        if (configDirectoryObject == null)
        {
            throw new ArgumentNullException(nameof(configDirectoryObject));
        }

        // Referenced objects are included, as the access control checks below read them.
        var configDto = (WebInterfaceConfigurationDto)configDirectoryObject.GetConfiguration(
            ["enabled", "accessControlForUsers", "accessControlForWebServers"],
            includeReferencedObjects: true);

        // A missing enabled value counts as enabled here.
        bool enabled = configDto.Enabled ?? true;
        if (!enabled)
        {
            return WebUITypeAvailability.Disabled;
        }

        // A null server section means no server restriction, so the current-computer check is
        // skipped.
        if (configDto.AccessControlForWebServers != null)
        {
            var settings = new SettingsWithReferencedObjects<AccessControlForServersSettingsDto>(
                configDto.AccessControlForWebServers,
                configDto.ReferencedObjects);

            if (!this.availabilityChecker.IsAvailableOnCurrentComputer(settings))
            {
                return WebUITypeAvailability.NotAllowedOnCurrentComputer;
            }
        }

        if (configDto.AccessControlForUsers != null)
        {
            // An AllowSpecific rule with a null or empty list admits nobody. It is checked before
            // the principal, so it rejects even requests that have no authenticated user.
            if (configDto.AccessControlForUsers.Type == AccessControlType.AllowSpecific
                && configDto.AccessControlForUsers.AllowedSpecificItems.IsNullOrEmpty())
            {
                return WebUITypeAvailability.DenyAccessForAllUsers;
            }

            // Without an authenticated principal the per-user check is skipped and the
            // configuration stays Available.
            if (this.requestState.Principal is { } authUser)
            {
                var settings = new SettingsWithReferencedObjects<AccessControlSettingsDto>(
                    configDto.AccessControlForUsers,
                    configDto.ReferencedObjects);

                if (!this.availabilityChecker.IsAvailableForUser(authUser.AccountInfo, settings))
                {
                    return WebUITypeAvailability.NotAllowedForAuthenticatedUser;
                }
            }
        }

        return WebUITypeAvailability.Available;
    }

    /// <summary>
    /// Builds the DTO for a configuration that passed the checks. It reads only identity, naming,
    /// priority and enabled fields, without referenced objects.
    /// </summary>
    private static WebuiConfigDto CreateConfigurationInfo(IWebInterfaceConfigurationDirectoryObject configurationDirectoryObject)
    {
        if (configurationDirectoryObject == null)
        {
            throw new ArgumentNullException(nameof(configurationDirectoryObject));
        }

        var configDto = (WebInterfaceConfigurationDto)configurationDirectoryObject.GetConfiguration(
            ["id", "name", "priority", "displayName", "enabled"],
            includeReferencedObjects: false);

        // A missing Id passes Guid.Empty to the display-name lookups, while the DTO's Id string
        // stays null.
        var configId = configDto.Id ?? Guid.Empty;
        var displayName = GetConfigurationDisplayName(configDto, configId);
        var defaultDisplayName = WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(configId);

        // A missing priority becomes 0 and a missing enabled value becomes false in the DTO.
        return new WebuiConfigDto
        {
            Id = configDto.Id?.ToString("D", CultureInfo.InvariantCulture),
            Name = configurationDirectoryObject.ConfigurationName,
            DisplayName = displayName,
            DefaultDisplayName = defaultDisplayName,
            Priority = configDto.Priority.GetValueOrDefault(),
            Enabled = configDto.Enabled.GetValueOrDefault(),
            Type = configurationDirectoryObject.Type,
        };
    }

    /// <summary>
    /// Falls back in order: the configured display name, then the built-in default for the id, then
    /// the plain name. For example, an empty DisplayName with no built-in default yields
    /// configDto.Name.
    /// </summary>
    private static string GetConfigurationDisplayName(WebInterfaceConfigurationDto configDto, Guid id)
    {
        if (!string.IsNullOrEmpty(configDto.DisplayName))
        {
            return configDto.DisplayName;
        }

        var builtinName = WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(id);
        if (!string.IsNullOrEmpty(builtinName))
        {
            return builtinName;
        }

        return configDto.Name;
    }
}
