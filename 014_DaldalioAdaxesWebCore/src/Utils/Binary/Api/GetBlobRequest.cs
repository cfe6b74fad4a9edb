/*
 * Request for a published blob by its route id, with an optional download name and an inline flag.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary.Api
{
	public class GetBlobRequest : IRequest<FileResult>
	{
		[FromRoute]
		public string Id { get; set; }
		
		public string FileName { get; set; }
		
		public bool AsInline { get; set; }
	}
}
