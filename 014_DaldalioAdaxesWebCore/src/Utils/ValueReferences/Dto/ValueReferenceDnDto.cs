namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;
/// <summary>
/// Represents a DN value reference DTO.
/// </summary>
public class ValueReferenceDnDto : ValueReferenceTextBaseDto
{
	/// <summary>
	/// Sets Type to Dn; parameterless so JSON deserialization can create it.
	/// </summary>
	public ValueReferenceDnDto() : base(ValueReferenceType.Dn)
	{
	}
}
