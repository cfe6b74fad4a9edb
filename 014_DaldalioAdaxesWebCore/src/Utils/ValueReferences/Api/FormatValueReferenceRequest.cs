using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;
using MediatR;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	/// <summary>
	///   Represents the Format request list value references.
	/// </summary>
	public class FormatValueReferenceRequest : IRequest<string>
	{
		/// <summary>
		/// The value reference to render back into template text; its concrete DTO type must match
		/// its Type, because the handler casts on that.
		/// </summary>
		[Required]
		public ValueReferenceDto ValueReference { get; set; }
	}
}
