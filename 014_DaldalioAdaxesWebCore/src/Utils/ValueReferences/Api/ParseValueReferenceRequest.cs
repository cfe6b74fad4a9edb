using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;
using MediatR;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	/// <summary>
	///   Represents the Parse request for value references.
	/// </summary>
	public class ParseValueReferenceRequest : IRequest<ValueReferenceDto>
	{
		/// <summary>
		/// Gets the value reference expression to parse.
		/// </summary>
		[Required]
		public string Expression { get; set; }

		/// <summary>
		/// Gets the kind of context for parsing.
		/// </summary>
		public ParseValueReferenceOptionsDto Options { get; set; }
	}
}
