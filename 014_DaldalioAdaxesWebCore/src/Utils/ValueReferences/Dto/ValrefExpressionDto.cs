using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

/// <summary>
/// Represents a value ref expression DTO.
/// </summary>
[SuppressMessage("Design", "CA1056:URI-like properties should not be strings", Justification = "To allow deserialization which changes string to Uri")]
public class ValrefExpressionDto
{
	/// <summary>
	/// Gets or sets an array of text chunks and value references (<see cref="ValrefChunkDto"/>,<see cref="ValueReferenceDto"/>).
	/// </summary>
	public object[] Items { get; set; }
}
