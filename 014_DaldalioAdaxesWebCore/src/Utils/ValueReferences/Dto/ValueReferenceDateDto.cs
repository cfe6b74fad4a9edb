using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

/// <summary>
/// Represents a date value reference DTO.
/// </summary>
public class ValueReferenceDateDto : ValueReferenceDto
{
	/// <summary>
	/// A parameterless constructor, so JSON deserialization can create the derived type with Type
	/// set to Date.
	/// </summary>
	public ValueReferenceDateDto() : base(ValueReferenceType.Date)
	{
	}

	/// <summary>
	/// Gets or sets the modifier for date value reference.
	/// </summary>
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public DateValueReferenceModifierDto Modifier { get; set; }
}
