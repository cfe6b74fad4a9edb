/*
 * Request for a configuration's logo; the configuration name is required and comes from the route.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.App.Configuration.Api
{
	public class GetLogoRequest : IRequest<FileResult>
	{
		[FromRoute]
		[Required]
		public string ConfigurationName { get; set; }
	}
}
