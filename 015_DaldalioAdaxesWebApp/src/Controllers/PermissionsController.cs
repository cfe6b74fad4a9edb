/*
 * Answers permission queries by forwarding each call to MediatR. The two endpoints that take no
 * input use GetEmptyRequest, where the response type alone selects the handler. The operations and
 * properties endpoints bind a GetPermissionsRequest and, unlike the other two, carry the
 * WebInterface configuration-type restriction filter.
 */
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Api;
using Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Controllers;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[ApiController]
	[Route("api/permissions")]
	public class PermissionsController : MediatorApiController
	{
		[HttpGet("domains")]
		public Task<string[]> GetAllowedDomains()
		{
			// GetEmptyRequest<string[]> is a different closed type from
			// GetPermissionsRequest<string[]>, so this method and GetProperties reach different
			// handlers even though they share a result type.
			var request = new GetEmptyRequest<string[]>();
			return Mediator.Send(request);
		}

		[HttpGet("operationsAggregated")]
		public Task<OperationPermissionDto[]> GetOperationsAggregated()
		{
			var request = new GetEmptyRequest<OperationPermissionDto[]>();
			return Mediator.Send(request);
		}

		[HttpGet("operations")]
		[ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
		public Task<OperationPermissionDto[]> GetOperations(GetPermissionsRequest<OperationPermissionDto[]> request)
		{
			return Mediator.Send(request);
		}

		[HttpGet("properties")]
		[ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
		public Task<string[]> GetProperties(GetPermissionsRequest<string[]> request)
		{
			return Mediator.Send(request);
		}
	}
}
