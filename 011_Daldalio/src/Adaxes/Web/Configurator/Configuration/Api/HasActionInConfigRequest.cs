/*
 * Answers whether a named web interface configuration already has an action whose display name
 * matches a given name. Both literal and translated names are compared. The handler loads the
 * configuration container as a well-known directory object and looks up the configuration by the
 * route name. It loads only the actions and translations parts, then builds a translation
 * collection by applying the configuration's overrides to the embedded translations. It resolves
 * the requested name through that collection and searches the top-level actions, then each group's
 * actions, stopping at the first match.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configurator.Resources;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Api;

public class HasActionInConfigRequest : IRequest<bool>
{
    [FromRoute]
    public string Name { get; set; } = default!;

    [Required, FromBody]
    public HasActionInConfigRequestBody Body { get; set; } = default!;

    public class HasActionInConfigRequestBody
    {
        public string ActionName { get; set; } = default!;
    }
}

[ServiceRegistration(typeof(IRequestHandler<HasActionInConfigRequest, bool>))]
public class HasActionInConfigRequestHandler : IRequestHandler<HasActionInConfigRequest, bool>
{
    private readonly IDirectoryObjectProvider admObjectProvider;
    private readonly IEmbeddedTranslationProvider embeddedTranslationProvider;

    public HasActionInConfigRequestHandler(IDirectoryObjectProvider admObjectProvider, IEmbeddedTranslationProvider embeddedTranslationProvider)
    {
        // Null dependencies fail at construction.
        this.admObjectProvider = admObjectProvider ?? throw new ArgumentNullException(nameof(admObjectProvider));
        this.embeddedTranslationProvider = embeddedTranslationProvider ?? throw new ArgumentNullException(nameof(embeddedTranslationProvider));
    }

    public async Task<bool> Handle(HasActionInConfigRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        IWebInterfaceConfigurationDirectoryContainer container = await GetConfigurationContainer();
        IWebInterfaceConfigurationDirectoryObjectBase configObj = container.GetConfiguration(request.Name);

        // A null lookup result also fails this pattern, so a missing configuration and an object
        // of another kind both end in ItemNotFoundException.
        if (configObj is not IWebInterfaceConfigurationDirectoryObject configObject)
        {
            var message = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConfigurationNotFound, request.Name);
            throw new ItemNotFoundException(message);
        }

        // Only the "actions" and "translations" sections are requested, and the cast assumes the
        // result is a WebInterfaceConfigurationDto.
        var config = (WebInterfaceConfigurationDto)configObject.GetConfiguration(new[] { "actions", "translations" }, false);

        TranslationCollection schemeTranslations = embeddedTranslationProvider.GetEmbeddedTranslations();
        TranslationCollection translation = schemeTranslations.ApplyOverrides(config.Translations, null);

        // If the requested name is a translation key, it is replaced by its translated text. An
        // empty result falls back to the name as sent.
        string actionName = translation.GetString(request.Body.ActionName);
        if (string.IsNullOrEmpty(actionName))
        {
            actionName = request.Body.ActionName;
        }

        // Top-level actions are searched before grouped ones, and the first hit returns true.
        // False comes only after every group has been checked.
        if (FindActionName(config.Actions.Actions, actionName, translation))
        {
            return true;
        }

        foreach (ActionGroupDto group in config.Actions.Groups)
        {
            if (FindActionName(group.Actions, actionName, translation))
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Compares case-insensitively against both the action's stored DisplayName and that
    /// DisplayName passed through the translation collection. A match therefore holds whether the
    /// stored name is literal text or a key. A null action list counts as empty.
    /// </summary>
    private static bool FindActionName(IEnumerable<ActionDtoBase> actions, string actionName, TranslationCollection translation)
    {
        foreach (ActionDtoBase action in actions ?? [])
        {
            if (string.Equals(actionName, action.DisplayName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(actionName, translation.GetString(action.DisplayName), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    private Task<IWebInterfaceConfigurationDirectoryContainer> GetConfigurationContainer()
    {
        // The container is resolved fresh on each request.
        return this.admObjectProvider.GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(WellKnownDirectoryObject.WebUIConfigurationContainer);
    }
}
