/*
 * A MediatR request that takes a required blob Id from the route and returns a MIME type string.
 */
using Microsoft.AspNetCore.Mvc;
using MediatR;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary.Api {
	public class GetBlobMimeTypeRequest : IRequest<string>
	{
		[Required]
		[FromRoute]
		public string Id { get; set; }
	}
}
