using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

using MediatR;

using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api;

/// <summary>
/// Request to parse value reference expression to text or value reference chunks.
/// </summary>
[SuppressMessage("Design", "CA1056:URI-like properties should not be strings", Justification = "To allow deserialization which changes string to Uri")]
public class ChunkValueReferenceRequest : IRequest<ValrefExpressionDto>
{
	/// <summary>
	/// Gets or sets the expression to parse.
	/// </summary>
	[Required]
	public string Expression { get; set; }

	/// <summary>
	/// Gets or sets parse value reference options
	/// </summary>
	public ParseValueReferenceOptionsDto Options { get; set; }
}
