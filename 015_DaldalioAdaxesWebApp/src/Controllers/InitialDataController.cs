using System;
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.App.Common.Api;
using Daldalio.Adaxes.Web.App.Common.Dto;
using Daldalio.Adaxes.Web.App.Configuration.Bootstrap;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Localization.Api;
using Daldalio.Adaxes.Web.Core.Localization.Dto;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	/// <summary>
	/// Controller for initial (REST API) data.
	/// </summary>
	[Route("api/initialData")]
	[ApiController]
	public class InitialDataController : MediatorApiController
	{
		/// <summary>
		/// Gets core data of the Adaxes web application.
		/// </summary>
		/// <returns>Core data of the Adaxes web application.</returns>
		[HttpGet("core")]
		public Task<InitialDataDto> GetCore() => Mediator.Send(new GetInitialDataCoreRequest<InitialDataDto>());

		/// <summary>
		/// Gets initial data to handle PSs WinLogon events (Lock and Unlock).
		/// </summary>
		/// <param name="request">The get initial data for PSs WinLogon event handling request.</param>
		/// <returns>Initial data to handle PSs WinLogon events (Lock and Unlock)</returns>
		[HttpGet("pssWinLogon")]
		public Task<PssWinLogonInitialData> GetPssWinLogon(GetPssWinLogonInitialDataRequest request) =>
			Mediator.Send(request);

		/// <summary>
		/// Gets locale information by browser language accept header.
		/// </summary>
		/// <param name="request">The request with locale information parameters.</param>
		/// <returns>An asynchronous operation result for locale information about the requested browser accept language.</returns>
		[HttpGet("locale")]
		public async Task<ClientLocaleInfoDto> GetLocale(GetInitialDataLocaleRequest request)
		{
			// The handler returns the locale together with its caching metadata rather than a bare
			// value, so the controller can emit cache headers.
			CachedValueDto<ClientLocaleInfoDto> result =
				await Mediator.Send(request).ConfigureAwait(false);

			// Headers must be written before the value is returned and the response body starts;
			// after that they can no longer be added.
			result.WriteHeaders(Response);
			return result.Value;
		}

		/// <summary>
		/// Gets fallback locale information.
		/// </summary>
		/// <param name="request">The request with locale information parameters.</param>
		/// <returns>An asynchronous operation result for locale information about the requested browser accept language.</returns>
		[HttpGet("locale/fallback")]
		[SkipInitAdaxesService]
		[SkipInitActiveConfiguration]
		public Task<ClientLocaleInfoDto> GetLocaleFallback(GetInitialDataLocaleFallbackRequest request) =>
			Mediator.Send(request);

		/// <summary>
		/// Gets initial configuration data for Web Interface settings.
		/// </summary>
		/// <param name="request">The request with initial configuration parameters.</param>
		/// <returns>An asynchronous operation result for initial configuration information.</returns>
		[HttpGet("configuration")]
		public async Task<BootstrapWebInterfaceConfigurationBaseDto> GetConfiguration(
			GetInitialDataConfigurationRequest request)
		{
			// As with the locale, the configuration comes wrapped with caching metadata that is
			// turned into response headers before returning the bare DTO.
			CachedValueDto<BootstrapWebInterfaceConfigurationBaseDto> result =
				await Mediator.Send(request).ConfigureAwait(false);

			result.WriteHeaders(Response);
			return result.Value;
		}

		/// <summary>
		/// Gets fallback configuration data for Web Interface settings.
		/// </summary>
		/// <returns>An asynchronous operation result for fallback initial configuration information.</returns>
		[HttpGet("configuration/fallback")]
		[SkipInitAdaxesService]
		[SkipInitActiveConfiguration]
		public BootstrapWebInterfaceConfigurationBaseDto GetConfigurationFallback()
		{
			// Built locally without the mediator, because this endpoint skips service and
			// active-configuration initialization and must answer when those are unavailable.
			BootstrapWebInterfaceConfigurationBaseDto fallbackData = CreateFallbackConfigurationDto();
			return fallbackData;
		}

		/// <summary>
		/// Supplies the smallest sign-in configuration the client can start with: only the default
		/// accent colour is set and every other setting keeps its type default. It returns a new
		/// instance on each call, so callers never share one mutable object.
		/// </summary>
		private static BootstrapWebInterfaceConfigurationBaseDto CreateFallbackConfigurationDto()
		{
			BootstrapCommonSignInConfigurationDto fallbackData;
			fallbackData = new BootstrapCommonSignInConfigurationDto
			{
				Colors = new ColorsSettingsDto
				{
					AccentColor = ColorsSettingsDto.GetDefaultAccentColor(),
				},
			};
			return fallbackData;
		}
	}
}
