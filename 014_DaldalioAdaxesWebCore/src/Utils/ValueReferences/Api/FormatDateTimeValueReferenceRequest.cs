/*
 * Request message carrying a required, structured date-time value reference; the handler turns it
 * into reference text.
 */
using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	public class FormatDateTimeValueReferenceRequest : IRequest<string>
	{
		[Required]
		public DateTimeValueReferenceDto ValueReference { get; set; }
	}
}
