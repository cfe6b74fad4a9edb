using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.App.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Controllers;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	/// <summary>
	/// <see cref="ExchangeRecipientInfoController"/> is an API controller on the WebCore level for request and response
	/// related to the core Exchange recipient info functionality.
	/// </summary>
	[Authorize]
	[ApiController]
	[Route("api/directoryObjects/exchange/recipientInfo")]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
	public class ExchangeRecipientInfoController : MediatorApiController
	{
		/// <summary>
		/// Get Exchange recipient information about the distinguished name.
		/// </summary>
		/// <param name="request">The request with the distinguished name of the recipient.</param>
		/// <returns>An asynchronous result for recipient information.</returns>
		[HttpGet]
		public Task<ExchangeRecipientInfoRestApiDto> RecipientInfo(
			[FromQuery] RecipientInfoRestApiRequest request) =>
			Mediator.Send(request);
	}
}
