/*
 * Request carrying the required identifier of binary data to export and publish.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary.Api
{
	public class ExportBlobValueRequest : IRequest<string>
	{
		[Required]
		public BinaryDataProviderId Id { get; set; }
	}
}
