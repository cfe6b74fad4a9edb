using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary.Api
{
	/// <summary>
	/// Used as a request for the <see cref="IRequestHandler{UploadFileRequest, string}"/>
	/// class instances.
	/// </summary>
	public class UploadFileRequest : IRequest<string>
	{
		[FromForm]
		[Required]
		public IFormFile File { get; set; }
	}
}
