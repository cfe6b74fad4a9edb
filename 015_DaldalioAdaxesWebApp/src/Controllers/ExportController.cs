using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Export.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	/// <summary>
	/// Controller for Adaxes export.
	/// </summary>
	[Authorize]
	[ApiController]
	[Route("api/export")]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
	public class ExportController : MediatorApiController
	{
		/// <summary>
		/// Export Adaxes data.
		/// </summary>
		/// <param name="request">The request with parameters of the export.</param>
		/// <returns>An asynchronous result with operation result.</returns>
		[HttpPost]
		public Task<OperationResult> Export(ExportRequest request, CancellationToken cancellationToken) =>
			Mediator.Send(request, cancellationToken);
	}
}
