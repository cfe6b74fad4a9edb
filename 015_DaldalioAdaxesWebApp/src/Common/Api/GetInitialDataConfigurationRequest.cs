/*
 * Request for the initial web-interface configuration, bound by MediatR; the optional query-string
 * hash comes with it, and the response may be null.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.App.Configuration.Bootstrap;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.App.Common.Api
{
	public class GetInitialDataConfigurationRequest : IRequest<CachedValueDto<BootstrapWebInterfaceConfigurationBaseDto>?>
	{
		[FromQuery]
		public string? Hash { get; set; }
	}
}
