/*
 * Serves notice board messages through one authenticated GET that sends a payload-free request to
 * MediatR. The response type NoticeBoardMessageDto[] is what selects the handler, because MediatR
 * resolves handlers by the closed request type.
 */
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.NoticeBoard.Dto;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[ApiController]
	[Route("api/noticeBoard")]
	[ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
	public class NoticeBoardController : MediatorApiController
	{
		[HttpGet]
		public Task<NoticeBoardMessageDto[]> GetItems()
		{
			return Mediator.Send(new GetEmptyRequest<NoticeBoardMessageDto[]>());
		}
	}
}
