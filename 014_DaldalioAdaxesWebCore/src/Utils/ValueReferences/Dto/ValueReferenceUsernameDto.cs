namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;
/// <summary>
/// Represents a username value reference DTO.
/// </summary>
public class ValueReferenceUsernameDto : ValueReferenceTextBaseDto
{
	/// <summary>
	/// Sets Type to Username; parameterless so JSON deserialization can create it.
	/// </summary>
	public ValueReferenceUsernameDto() : base(ValueReferenceType.Username)
	{
	}
}
