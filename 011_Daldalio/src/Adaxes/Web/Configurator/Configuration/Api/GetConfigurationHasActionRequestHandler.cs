/*
 * Answers whether a named web interface configuration contains an action whose display name
 * matches the requested action name. The handler loads the configuration container and fetches the
 * named configuration, throwing when it is absent. It reads that configuration's actions and
 * translations, then resolves the requested name through those translations. It searches the
 * ungrouped actions first and then each group, returning as soon as one matches.
 */
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Configurator.Resources;
using Daldalio.Adaxes.Web.Core.Localization;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Configurator.Configuration.Api;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Api;

/// <summary>
/// Handles GetConfigurationHasActionRequest.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetConfigurationHasActionRequest, bool>))]
public class GetConfigurationHasActionRequestHandler(
    IDirectoryObjectProvider admObjectProvider,
    IEmbeddedTranslationProvider embeddedTranslationProvider)
    : IRequestHandler<GetConfigurationHasActionRequest, bool>
{
    private readonly IDirectoryObjectProvider admObjectProvider = admObjectProvider ?? throw new ArgumentNullException(nameof(admObjectProvider));
    private readonly IEmbeddedTranslationProvider embeddedTranslationProvider = embeddedTranslationProvider ?? throw new ArgumentNullException(nameof(embeddedTranslationProvider));

    /// <inheritdoc />
    public async Task<bool> Handle(GetConfigurationHasActionRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));
        ExceptionHelper.ThrowIfNullOrEmpty(request.ActionName, "actionName");
        ExceptionHelper.ThrowIfNullOrEmpty(request.ConfigurationName, "configurationNames");

        var configurationContainer = await GetConfigurationContainer();
        // The type pattern also rejects a null result, so a missing configuration and one of
        // another type both end in ItemNotFoundException.
        if (configurationContainer.GetConfiguration(request.ConfigurationName) is not IWebInterfaceConfigurationDirectoryObject configuration)
        {
            var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, request.ConfigurationName);
            throw new ItemNotFoundException(message);
        }

        var configurationDto = (WebInterfaceConfigurationDto)configuration.GetConfiguration(new[] { "actions", "translations" }, false);

        //translate the search terms
        var embeddedTranslation = embeddedTranslationProvider.GetEmbeddedTranslations();
        // The configuration's own translations override the embedded defaults, so the search term
        // is resolved with the same texts that configuration shows.
        var translation = embeddedTranslation.ApplyOverrides(configurationDto.Translations, null);

        var actionName = translation.GetString(request.ActionName);
        // A name with no translation falls back to the raw request value; for example, "Reset
        // Password" with no entry is searched for as "Reset Password".
        if (string.IsNullOrEmpty(actionName))
        {
            actionName = request.ActionName;
        }

        // Ungrouped actions are checked before any group, and the first hit returns at once.
        if (FindActionName(configurationDto.Actions.Actions, actionName, translation))
        {
            return true;
        }
        foreach (var group in configurationDto.Actions.Groups)
        {
            if (FindActionName(group.Actions, actionName, translation))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A null action list counts as empty and gives false. An action matches when its raw display
    /// name or its translated display name equals the search term, ignoring case, so both a
    /// translation key and its translated text can match.
    /// </summary>
    private static bool FindActionName(IEnumerable<ActionDtoBase>? actions, string actionName, TranslationCollection translation)
    {
        foreach (var action in actions ?? [])
        {
            if (string.Equals(actionName, action.DisplayName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(actionName, translation.GetString(action.DisplayName), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Loads the well-known directory container that holds the web interface configurations.
    /// </summary>
    private Task<IWebInterfaceConfigurationDirectoryContainer> GetConfigurationContainer()
    {
        return admObjectProvider.GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(
            WellKnownDirectoryObject.WebUIConfigurationContainer);
    }
}
