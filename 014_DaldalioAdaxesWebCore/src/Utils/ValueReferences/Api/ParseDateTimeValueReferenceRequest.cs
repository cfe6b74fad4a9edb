/*
 * Request message carrying a required text expression, which the handler parses into a structured
 * date-time value reference.
 */
using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	public class ParseDateTimeValueReferenceRequest : IRequest<DateTimeValueReferenceDto>
	{
		[Required]
		public string Expression { get; set; }
	}
}
