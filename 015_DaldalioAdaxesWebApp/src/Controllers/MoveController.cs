/*
 * Exposes one authenticated POST endpoint that hands the move-object request straight to MediatR
 * and returns the handler's OperationResult, with no logic or state of its own.
 */
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[ApiController]
	[Route("api/directoryObjects/move")]
	[ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
	public class MoveController : MediatorApiController
	{
		[HttpPost]
		public Task<OperationResult> MoveObject(MoveObjectRequest request)
		{
			// CancellationToken.None means the send is not tied to the HTTP request's abort token.
			return Mediator.Send(request, CancellationToken.None);
		}
	}
}
