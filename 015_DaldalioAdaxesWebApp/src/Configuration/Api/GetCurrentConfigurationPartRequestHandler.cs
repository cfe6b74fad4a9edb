/*
 * Answers four parameterless MediatR requests, one for each part of the web-interface
 * configuration: forms and views, operations, search, and mouseover popups. Each handler casts the
 * request-scoped active configuration to WebInterfaceConfiguration. If the active configuration is
 * of another type, the cast throws InvalidCastException. Three handlers return their part as it is
 * stored. The mouseover-popup handler builds a new DTO that keeps the Enabled flag but holds only
 * the per-object-type settings whose object type the host-app settings report as readable.
 */
using MediatR;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Configuration.Api
{
	[ServiceRegistration(
		typeof(IRequestHandler<GetEmptyRequest<FormsAndViewsSettingsDto>, FormsAndViewsSettingsDto>))]
	[ServiceRegistration(
		typeof(IRequestHandler<GetEmptyRequest<OperationsSettingsDto>, OperationsSettingsDto>))]
	[ServiceRegistration(
		typeof(IRequestHandler<GetEmptyRequest<SearchSettingsDto>, SearchSettingsDto>))]
	[ServiceRegistration(
		typeof(IRequestHandler<GetEmptyRequest<MouseoverPopupSettingsDto>, MouseoverPopupSettingsDto>))]
	public class GetCurrentConfigurationPartRequestHandler :
		IRequestHandler<GetEmptyRequest<FormsAndViewsSettingsDto>, FormsAndViewsSettingsDto>,
		IRequestHandler<GetEmptyRequest<OperationsSettingsDto>, OperationsSettingsDto>,
		IRequestHandler<GetEmptyRequest<SearchSettingsDto>, SearchSettingsDto>,
		IRequestHandler<GetEmptyRequest<MouseoverPopupSettingsDto>, MouseoverPopupSettingsDto>
	{
		/// <summary>
		/// Supplies the active configuration of the current HTTP request, from which every handler
		/// reads.
		/// </summary>
		private readonly AppHttpRequestState requestState;
		/// <summary>
		/// Used only by the mouseover-popup handler, to test whether an object type is readable.
		/// </summary>
		private readonly IHostAppOperationsSettings hostAppSettings;

		public GetCurrentConfigurationPartRequestHandler(
			AppHttpRequestState requestState,
			IHostAppOperationsSettings hostAppSettings)
		{
			ExceptionHelper.ThrowIfNull(requestState, nameof(requestState));
			ExceptionHelper.ThrowIfNull(hostAppSettings, nameof(hostAppSettings));

			this.requestState = requestState;
			this.hostAppSettings = hostAppSettings;
		}

		public Task<FormsAndViewsSettingsDto> Handle(
			GetEmptyRequest<FormsAndViewsSettingsDto> request,
			CancellationToken cancellationToken)
		{
			var webInterfaceConfiguration =
				(WebInterfaceConfiguration)this.requestState.ActiveConfiguration;

			return Task.FromResult(webInterfaceConfiguration.FormsAndViews);
		}

		public Task<OperationsSettingsDto> Handle(
			GetEmptyRequest<OperationsSettingsDto> request,
			CancellationToken cancellationToken)
		{
			var webInterfaceConfiguration =
				(WebInterfaceConfiguration)this.requestState.ActiveConfiguration;

			return Task.FromResult(webInterfaceConfiguration.Operations);
		}

		public Task<SearchSettingsDto> Handle(
			GetEmptyRequest<SearchSettingsDto> request,
			CancellationToken cancellationToken)
		{
			var webInterfaceConfiguration =
				(WebInterfaceConfiguration)this.requestState.ActiveConfiguration;

			return Task.FromResult(webInterfaceConfiguration.Search);
		}

		public Task<MouseoverPopupSettingsDto> Handle(
			GetEmptyRequest<MouseoverPopupSettingsDto> request,
			CancellationToken cancellationToken)
		{
			var webInterfaceConfiguration =
				(WebInterfaceConfiguration)this.requestState.ActiveConfiguration;

			var mouseoverPopups = webInterfaceConfiguration.MouseoverPopups;

			// Settings for unreadable object types are dropped. If no type is readable, the result
			// holds an empty Settings array, and Enabled is still copied from the configuration.
			var filteredSettings = new List<MouseoverPopupObjectTypeSettingsDto>();
			foreach (MouseoverPopupObjectTypeSettingsDto typeSetting in mouseoverPopups.Settings)
			{
				if (this.hostAppSettings.IsObjectTypeReadable(typeSetting.ObjectType))
				{
					filteredSettings.Add(typeSetting);
				}
			}

			// A new DTO is built so that the configuration's own MouseoverPopups object is left
			// unfiltered.
			return Task.FromResult(new MouseoverPopupSettingsDto
			{
				Enabled = mouseoverPopups.Enabled,
				Settings = filteredSettings.ToArray(),
			});
		}
	}
}
