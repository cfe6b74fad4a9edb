using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

/// <summary>
/// Represents a text chunk and chunk type object.
/// </summary>
[SuppressMessage("Design", "CA1056:URI-like properties should not be strings", Justification = "To allow deserialization which changes string to Uri")]
public class ValrefChunkDto
{
	/// <summary>
	/// Gets or sets a type of chunk.
	/// </summary>
	public ValrefChunkType Type { get; set; }

	/// <summary>
	/// Gets or sets a text of chunk.
	/// </summary>
	public string Text { get; set; }

	/// <summary>
	/// Whether syntax of chunk is valid
	/// </summary>
	public bool Invalid { get; set; }

}
