/*
 * Parameterless MediatR request for the actions settings, answered as ActionsSettingsDto.
 */
using MediatR;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.App.Configuration.Api {

	public class GetActionsSettingsRequest : IRequest<ActionsSettingsDto> {
	}
}
