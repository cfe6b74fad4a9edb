/*
 * Answers the parameterless MediatR request for notice-board messages. The handler first checks
 * the host application's service-notifications setting. When that setting is off, it throws a
 * WebApiException carrying a localized message and HTTP 405. Otherwise it runs the base class's
 * GetMessages synchronously and returns the result in an already completed task. The cancellation
 * token is not consulted.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.NoticeBoard.Api;
using Daldalio.Adaxes.Web.Core.NoticeBoard.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.NoticeBoard.Api
{
	[ServiceRegistration(typeof(IRequestHandler<GetEmptyRequest<NoticeBoardMessageDto[]>, NoticeBoardMessageDto[]>))]
	public class NoticeBoardRequestsHandler:
		NoticeBoardRequestsHandlerBase,
		IRequestHandler<GetEmptyRequest<NoticeBoardMessageDto[]>, NoticeBoardMessageDto[]>
	{
		private readonly IHostAppOperationsSettings hostAppSettings;

		public NoticeBoardRequestsHandler(
			IAdaxesService adaxesService,
			IHostAppOperationsSettings hostAppSettings)
			: base(adaxesService)
		{
			this.hostAppSettings = hostAppSettings;
		}

		public Task<NoticeBoardMessageDto[]> Handle(
			GetEmptyRequest<NoticeBoardMessageDto[]> request, CancellationToken cancellationToken)
		{
			if (hostAppSettings.ServiceNotificationsEnabled == false)
			{
				throw new WebApiException(
					Strings.ErrorServiceNotificationsNotAvailable, HttpStatusCode.MethodNotAllowed);
			}

			return Task.FromResult(this.GetMessages());
		}
	}
}
