/*
 * Exposes one authenticated POST that sends mail to a directory object. The bound SendMailRequest
 * goes straight to the mediator and its OperationResult is returned, with no checks in the
 * controller. Only the CommonSignIn configuration type may call it.
 */
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[ApiController]
	[Route("api/directoryObjects/sendMail")]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.CommonSignIn)]
	public class SendMailController: MediatorApiController
	{
		[HttpPost]
		public Task<OperationResult> SendMail(SendMailRequest request)
			=> Mediator.Send(request);
	}
}
