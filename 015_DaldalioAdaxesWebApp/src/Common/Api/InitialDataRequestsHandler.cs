/*
 * Answers the MediatR requests a web client sends at start-up. These cover core data with service
 * details and hashes of the client resources and the configuration, the data for a Windows logon
 * page, the localized strings from Resources or from embedded fallback translations, and the
 * bootstrap configuration. Each handler builds its DTO synchronously and returns a completed task.
 * The configuration handler adds cache control only when the client sends back a hash that matches
 * the current configuration hash.
 */
using System.Globalization;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.App.Common.Dto;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Localization.Api;
using Daldalio.Adaxes.Web.Core.Localization.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.App.Configuration.Bootstrap;

namespace Daldalio.Adaxes.Web.App.Common.Api;

[ServiceRegistration(typeof(IRequestHandler<GetInitialDataCoreRequest<InitialDataDto>, InitialDataDto>))]
[ServiceRegistration(
    typeof(IRequestHandler<GetPssWinLogonInitialDataRequest, PssWinLogonInitialData>))]
[ServiceRegistration(
    typeof(IRequestHandler<GetInitialDataLocaleRequest, CachedValueDto<ClientLocaleInfoDto>>))]
[ServiceRegistration(
    typeof(IRequestHandler<GetInitialDataLocaleFallbackRequest, ClientLocaleInfoDto>))]
[ServiceRegistration(
    typeof(IRequestHandler<GetInitialDataConfigurationRequest,
        CachedValueDto<BootstrapWebInterfaceConfigurationBaseDto>>))]
public class InitialDataRequestsHandler(
        ) : InitialDataRequestsHandlerBase,
        IRequestHandler<GetInitialDataCoreRequest<InitialDataDto>, InitialDataDto>,
        IRequestHandler<GetPssWinLogonInitialDataRequest, PssWinLogonInitialData>,
        IRequestHandler<GetInitialDataLocaleRequest, CachedValueDto<ClientLocaleInfoDto>>,
        IRequestHandler<GetInitialDataLocaleFallbackRequest, ClientLocaleInfoDto>,
        IRequestHandler<GetInitialDataConfigurationRequest,
            CachedValueDto<BootstrapWebInterfaceConfigurationBaseDto>>
{

    /// <summary>
    /// Computed once for the type and shared by the locale handler and the fallback handler.
    /// </summary>
    private static readonly IReadOnlyList<UsedClientStringGroup> usedClientStringGroups =
        UsedClientStrings.GetGroups("WebUI");

    public required AppHttpRequestState RequestState { get; init; }

    public required IAdaxesServiceDtoFactory ServiceDtoFactory { get; init; }

    /// <summary>
    /// Returns only hashes and service data; the client can send the hashes back to the locale and
    /// configuration requests. The public key is included only when sensitive-data encryption is
    /// enabled.
    /// </summary>
    public Task<InitialDataDto> Handle(GetInitialDataCoreRequest<InitialDataDto> request,
        CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var service = RequestState.AdaxesService;
        var activeConfiguration = RequestState.ActiveConfiguration;
        var result = new InitialDataDto
        {
            AdaxesService = ServiceDtoFactory.Create(service),
            LocaleHash = HashToString(Resources.ClientResourcesHash),
            ConfigurationHash = HashToString(activeConfiguration.ConfigurationHash),
        };

        if (activeConfiguration.AdvancedParameters.EncryptSensitiveDataEnabled)
        {
            result.EncryptPublicKey = CryptoManager.GetPublicKey().ToDto();
        }

        return Task.FromResult(result);
    }

    /// <summary>
    /// Bundles the service, configuration and locale into one response; the locale is built by
    /// CreatePssWinLogonLocale rather than from the WebUI string groups.
    /// </summary>
    public Task<PssWinLogonInitialData> Handle(GetPssWinLogonInitialDataRequest request,
        CancellationToken cancellationToken)
    {
        var service = RequestState.AdaxesService;
        var activeConfiguration = RequestState.ActiveConfiguration;
        var result = new PssWinLogonInitialData
        {
            AdaxesService = ServiceDtoFactory.Create(service),
            Configuration = CreateConfigurationDto(activeConfiguration),
            Locale = CreateLocalInfo(Resources, null, request.AcceptLanguage,
                CreatePssWinLogonLocale)
        };

        if (activeConfiguration.AdvancedParameters.EncryptSensitiveDataEnabled)
        {
            result.EncryptPublicKey = CryptoManager.GetPublicKey().ToDto();
        }

        return Task.FromResult(result);
    }

    public Task<CachedValueDto<ClientLocaleInfoDto>> Handle(GetInitialDataLocaleRequest request,
        CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var result = GetLocaleResponse(request, usedClientStringGroups);
        return Task.FromResult(result);
    }

    public Task<ClientLocaleInfoDto> Handle(GetInitialDataLocaleFallbackRequest request,
        CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // Uses the translations embedded in the application instead of Resources, and takes the
        // request's preferred language into account.
        var embedded = EmbeddedTranslations.GetEmbeddedTranslations();
        var result = CreateLocalInfo(embedded, request.PreferredLanguage, request.AcceptLanguage,
            usedClientStringGroups);
        return Task.FromResult(result);
    }

    public Task<CachedValueDto<BootstrapWebInterfaceConfigurationBaseDto>> Handle(
        GetInitialDataConfigurationRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        var activeConfiguration = RequestState.ActiveConfiguration;
        var result = new CachedValueDto<BootstrapWebInterfaceConfigurationBaseDto>
        {
            Value = CreateConfigurationDto(activeConfiguration)
        };
        // An empty hash or a mismatch still returns the value, only without cache control; an
        // equal hash means the client already has this configuration.
        if (!string.IsNullOrEmpty(request.Hash) &&
            request.Hash == HashToString(activeConfiguration.ConfigurationHash))
        {
            result.CacheControl = CreateCacheControl();
        }

        return Task.FromResult(result);
    }

    /// <summary>
    /// A CommonSignInConfiguration gets its own DTO without column sorting. Any other configuration
    /// is cast to WebInterfaceConfiguration, which throws InvalidCastException for other types.
    /// </summary>
    private BootstrapWebInterfaceConfigurationBaseDto CreateConfigurationDto(
        WebInterfaceConfigurationBase configuration)
    {
        if (configuration is CommonSignInConfiguration signInConfiguration)
        {
            return BootstrapCommonSignInConfigurationDto.Create(signInConfiguration);
        }

        var result = BootstrapWebInterfaceConfigurationDto.Create(
            (WebInterfaceConfiguration)configuration);

        // Copied into a list so it can be sorted in place and then stored back as an array.
        var columns = new List<string>(result.BrowseDirectory.Columns.AvailableColumns);
        // Sort columns to display the best columns (default names on the top)
        columns.Sort(new DirectoryPropertyComparer<string>(
            new ColumnComparerAdapter(RequestState.AdaxesService.ServiceContext), columns.ToArray()));
        result.BrowseDirectory.Columns.AvailableColumns = columns.ToArray();

        return result;
    }

    /// <summary>
    /// Returns only the keys listed in PssWinLogonRequiredKeys, each looked up in Resources for the
    /// given language.
    /// </summary>
    private PssWinLogonClientLocaleInfoDto CreatePssWinLogonLocale(CultureInfo culture, string lang)
    {
        var result = new PssWinLogonClientLocaleInfoDto(culture);
        foreach (var key in StringKeys.PssWinLogonRequiredKeys)
        {
            var text = Resources.GetString(key, lang);
            result.Resources.Add(key, text);
        }

        return result;
    }

    /// <summary>
    /// Supplies names, display names and weights so the comparer can rank columns.
    /// </summary>
    private class ColumnComparerAdapter(IAdmServiceContext context) : IDirectoryPropertyComparerAdapter<string>
    {
        private readonly HashSet<string> adaxesCustomAttributes =
            new(Ldap.AttributeNames.AdaxesCustomAttributes, StringComparer.OrdinalIgnoreCase);

        public string GetName(string property)
        {
            return property;
        }

        public string GetDisplayName(string property)
        {
            // Tries a virtual column title first, then the schema display name, and falls back to
            // the raw property name.
            if (VirtualColumns.Instance.Columns.TryGetValue(property, out var virtualColumn))
            {
                return virtualColumn.ColumnTitle;
            }

            var attributeType = context.Schema.TryGetAttributeType(property);
            if (attributeType != null)
            {
                return PropertyNameHelper.GetDisplayName(attributeType.Name, null, context);
            }

            return property;
        }

        /// <summary>
        /// Virtual columns and ordinary schema attributes weigh 1, and Adaxes custom attributes
        /// weigh 10. Unknown names and Adaxes-calculated attributes weigh 20.
        /// </summary>
        public int GetWeight(string property)
        {
            if (VirtualColumns.Instance.Columns.ContainsKey(property))
            {
                return 1;
            }

            var attributeType = context.Schema.TryGetAttributeType(property);
            if (attributeType != null &&
                !attributeType.IsAdaxesCalculated())
            {
                if (!adaxesCustomAttributes.Contains(property))
                {
                    return 1;
                }

                return 10;
            }

            return 20;
        }
    }
}
