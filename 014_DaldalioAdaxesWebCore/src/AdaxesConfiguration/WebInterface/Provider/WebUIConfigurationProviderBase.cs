/*
 * Shared base for configuration providers. It keeps the modifiers sorted by ascending Priority and
 * turns configuration DTOs into configuration objects. Every modifier is run over each new object
 * before its hash is computed. Subclasses decide caching through ResetCache and GetConfiguration,
 * while GetBuiltInConfigurationAsync always builds a new object from the container's DTO.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;
using System.Globalization;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

public abstract class WebUIConfigurationProviderBase : IWebUIConfigurationProvider
{
    #region Public

    public abstract void ResetCache();

    public abstract WebInterfaceConfigurationBase GetConfiguration(string configurationName, GetConfigurationOptions options);

    /// <summary>
    /// Returns null when the container has no built-in DTO with this ID; the result is not cached
    /// here.
    /// </summary>
    public async Task<WebInterfaceConfigurationBase> GetBuiltInConfigurationAsync(Guid builtinConfigId)
    {
        var container = await directoryObjectProvider.GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(
            WellKnownDirectoryObject.WebUIConfigurationContainer);
        var configDto = container.GetBuiltInConfigurationDto(builtinConfigId);
        if (configDto == null)
        {
            return null;
        }
        return CreateConfiguration(configDto);
    }

    #endregion

    #region Protected

    protected WebUIConfigurationProviderBase(IDirectoryObjectProvider directoryObjectProvider, IEnumerable<IWebUIConfigurationModifier> modifiers,
        IEmbeddedTranslationProvider embeddedTranslationProvider)
    {
        ArgumentNullException.ThrowIfNull(directoryObjectProvider);
        ArgumentNullException.ThrowIfNull(modifiers);
        ArgumentNullException.ThrowIfNull(embeddedTranslationProvider);

        this.directoryObjectProvider = directoryObjectProvider;
        // The sequence is copied into a private list, so the sort does not touch the caller's
        // collection.
        this.modifiers = [.. modifiers];
        // Ascending Priority: a modifier with 50 runs before one with the default 100. List.Sort
        // is not stable, so modifiers with equal priority have no fixed order among themselves.
        this.modifiers.Sort((m1, m2) => m1.Priority - m2.Priority);
        this.embeddedTranslationProvider = embeddedTranslationProvider;
    }

    protected IDirectoryObjectProvider DirectoryObjectProvider => directoryObjectProvider;

    protected List<IWebUIConfigurationModifier> Modifiers => modifiers;

    protected IEmbeddedTranslationProvider EmbeddedTranslationProvider => embeddedTranslationProvider;

    protected WebInterfaceConfigurationBase CreateConfiguration(WebInterfaceConfigurationDtoBase configDto)
    {
        WebInterfaceConfigurationBase configuration;
        // Common sign-in DTOs get their own configuration type carrying the built-in sign-in page
        // ID as a string; any other DTO must be a WebInterfaceConfigurationDto or the cast throws.
        if (configDto is CommonSignInConfigurationDto commonSignInConfig)
        {
            configuration = new CommonSignInConfiguration(commonSignInConfig, embeddedTranslationProvider.GetEmbeddedTranslations(),
                WebInterfaceConstants.CommonSignInPageBuiltInConfigurationId.ToString("", CultureInfo.CurrentCulture));
        }
        else
        {
            configuration = new WebInterfaceConfiguration((WebInterfaceConfigurationDto)configDto, embeddedTranslationProvider.GetEmbeddedTranslations());
        }

        foreach (var modifier in modifiers)
        {
            // Modifiers change the same object one after another in priority order, so a later
            // modifier sees what earlier ones set.
            modifier.ModifyConfiguration(configuration);
        }
        // The hash is computed only after every modifier has run.
        configuration.CalculateConfigurationHash();
        return configuration;
    }

    #endregion

    #region Private

    private readonly IDirectoryObjectProvider directoryObjectProvider;
    private readonly List<IWebUIConfigurationModifier> modifiers;
    private readonly IEmbeddedTranslationProvider embeddedTranslationProvider;

    #endregion
}
