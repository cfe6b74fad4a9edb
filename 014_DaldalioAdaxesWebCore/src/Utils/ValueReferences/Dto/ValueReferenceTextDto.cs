namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;
/// <summary>
/// Represents a text value reference DTO.
/// </summary>
public class ValueReferenceTextDto : ValueReferenceTextBaseDto
{
	/// <summary>
	/// Sets Type to Text; parameterless so JSON deserialization can create it.
	/// </summary>
	public ValueReferenceTextDto() : base(ValueReferenceType.Text)
	{
	}
}
