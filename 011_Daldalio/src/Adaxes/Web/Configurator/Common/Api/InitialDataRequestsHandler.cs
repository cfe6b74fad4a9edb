/*
 * Serves the three initial-data requests the Configurator client sends through MediatR: core
 * startup data, a cached localized string set, and a fallback locale built from embedded
 * translations. Each handler finishes synchronously and wraps its result in a completed task. The
 * core handler combines the request's Adaxes service, a public encryption key from the inherited
 * crypto manager, the autologon setting and a hash of the client resources. Both locale handlers
 * pass the Configurator's string groups, resolved once for the type, to helpers inherited from the
 * base class.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configurator.Common.Dto;
using Daldalio.Adaxes.Web.Configurator.Configuration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Localization.Api;
using Daldalio.Adaxes.Web.Core.Localization.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Task = System.Threading.Tasks.Task;


namespace Daldalio.Adaxes.Web.Configurator.Common.Api;

/// <summary>
/// Handler for requests to retrieve initial data used by the Client.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetInitialDataCoreRequest<InitialDataDto>, InitialDataDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetInitialDataLocaleRequest, CachedValueDto<ClientLocaleInfoDto>>))]
[ServiceRegistration(typeof(IRequestHandler<GetInitialDataLocaleFallbackRequest, ClientLocaleInfoDto>))]
public class InitialDataRequestsHandler : 
    InitialDataRequestsHandlerBase,
    IRequestHandler<GetInitialDataCoreRequest<InitialDataDto>, InitialDataDto>,
    IRequestHandler<GetInitialDataLocaleRequest, CachedValueDto<ClientLocaleInfoDto>>,
    IRequestHandler<GetInitialDataLocaleFallbackRequest, ClientLocaleInfoDto>
{
    /// <summary>
    /// Resolved once when the type is initialized and shared by every instance, then passed to both
    /// locale handlers to choose which client strings belong to the Configurator.
    /// </summary>
    private static readonly IReadOnlyList<UsedClientStringGroup> usedClientStringGroups =
        UsedClientStrings.GetGroups("Configurator");

    #region Dependencies

    /// <summary>
    /// Http request context
    /// </summary>
    public required AppHttpRequestState RequestState { get; init; }

    /// <summary>
    /// Adaxes Service DTO factory
    /// </summary>
    public required IAdaxesServiceDtoFactory ServiceDtoFactory { get; init; }

    /// <summary>
    /// Settings provider
    /// </summary>
    public required IWebUIConfiguratorSettingsProvider SettingsProvider { get; init; }

    #endregion


    /// <summary>
    /// Handle <see cref="GetInitialDataCoreRequest{T}"/>
    /// </summary>
    public Task<InitialDataDto> Handle(GetInitialDataCoreRequest<InitialDataDto> request, CancellationToken cancellationToken)
    {
        // The service comes from the per-request state, so the returned DTO describes the service
        // bound to the current HTTP request.
        var adaxesService = RequestState.AdaxesService;

        // Get settings
        WebInterfaceConfiguratorSettings interfaceConfiguratorSettings = this.SettingsProvider
            .GetConfiguratorSettings();

        // Get initial data
        var response = new InitialDataDto
        {
            AdaxesService = ServiceDtoFactory.Create(adaxesService),
            EncryptPublicKey = this.CryptoManager.GetPublicKey().ToDto(),
            IsAutoLogonEnabled = interfaceConfiguratorSettings.IsAutologonEnabled,
            LocaleHash = HashToString(this.Resources.ClientResourcesHash),
        };

        // Nothing is awaited, so a completed task is returned and the cancellation token is never
        // consulted.
        return Task.FromResult(response);
    }

    /// <summary>
    /// Handle <see cref="GetInitialDataLocaleRequest"/>
    /// </summary>
    public Task<CachedValueDto<ClientLocaleInfoDto>> Handle(
        GetInitialDataLocaleRequest request,
        CancellationToken cancellationToken)
    {
        // A null request is rejected before the inherited locale helper runs.
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // The inherited helper builds the cached locale value from the request and the
        // Configurator string groups; the result is returned unchanged.
        CachedValueDto<ClientLocaleInfoDto> result = GetLocaleResponse(request, usedClientStringGroups);

        return Task.FromResult(result);
    }

    /// <summary>
    /// Handle <see cref="GetInitialDataLocaleFallbackRequest"/>
    /// </summary>
    public Task<ClientLocaleInfoDto> Handle(
        GetInitialDataLocaleFallbackRequest request,
        CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        // The embedded translations serve as the resource source for the fallback path; the value
        // is treated as non-null and passed on without a check.
        IResourceProvider resourceProvider = this.EmbeddedTranslations.GetEmbeddedTranslations()!;

        // Get localization info for specific language
        ClientLocaleInfoDto localeInfo = CreateLocalInfo(
            resourceProvider,
            request.PreferredLanguage,
            request.AcceptLanguage,
            usedClientStringGroups);

        return Task.FromResult(localeInfo);
    }
}
