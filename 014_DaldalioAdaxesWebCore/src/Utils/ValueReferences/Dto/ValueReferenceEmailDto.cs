namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

/// <summary>
/// Represents an email value reference DTO.
/// </summary>
public class ValueReferenceEmailDto : ValueReferenceTextBaseDto
{
	/// <summary>
	/// Sets Type to Email, matching its discriminator in ValueReferenceDto.
	/// </summary>
	public ValueReferenceEmailDto() : base(ValueReferenceType.Email)
	{
	} // needed for JSON deserialization
}
