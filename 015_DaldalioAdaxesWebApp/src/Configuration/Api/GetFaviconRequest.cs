using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.App.Configuration.Api
{
	/// <summary>
	/// Route-bound request for the favicon of one named configuration.
	/// </summary>
	public class GetFaviconRequest : IRequest<FileResult>
	{
		[FromRoute]
		[Required]
		public string ConfigurationName { get; set; }
	}
}
