using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

/// <summary>
/// Represents a base value reference DTO.
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(ValueReferenceTextDto), (int)ValueReferenceType.Text)]
[JsonDerivedType(typeof(ValueReferenceDateDto), (int)ValueReferenceType.Date)]
[JsonDerivedType(typeof(ValueReferenceEmailDto), (int)ValueReferenceType.Email)]
[JsonDerivedType(typeof(ValueReferenceUsernameDto), (int)ValueReferenceType.Username)]
[JsonDerivedType(typeof(ValueReferenceDnDto), (int)ValueReferenceType.Dn)]
public abstract class ValueReferenceDto
{
	/// <summary>
	/// Gets the type of value reference.
	/// </summary>
	[JsonIgnore]
	public ValueReferenceType Type { get; }

	/// <summary>
	/// Gets or sets the property name of a value reference.
	/// </summary>
	public string Property { get; set; }

	/// <summary>
	/// Gets or sets the format of a value reference.
	/// </summary>
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string Format { get; set; }

	/// <summary>
	/// Type is fixed by each derived constructor and is not serialized as a property. The JSON type
	/// discriminator comes from the integer values of ValueReferenceType given in JsonDerivedType,
	/// so changing those enum values breaks stored or sent JSON.
	/// </summary>
	protected ValueReferenceDto(ValueReferenceType type)
	{
		Type = type;
	}
}
