using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

/// <summary>
/// Base of the value references whose value is text (text, e-mail, username, DN): letter case
/// and left padding to a fixed length.
/// </summary>
public abstract class ValueReferenceTextBaseDto : ValueReferenceDto
{
	protected ValueReferenceTextBaseDto(ValueReferenceType type) : base(type)
	{
	}

	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public ValueReferenceLetterCase? LetterCase { get; set; }

	/// <summary>
	/// Only its first character is used; null means no padding character.
	/// </summary>
	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public string PaddingChar { get; set; }

	[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
	public int? MaxLeadingChars { get; set; }

	/// <summary>
	/// Creates the DTO of a text value reference type.
	/// </summary>
	public static ValueReferenceTextBaseDto Create(ValueReferenceType type)
	{
		switch (type)
		{
			case ValueReferenceType.Text:
				return new ValueReferenceTextDto();
			case ValueReferenceType.Email:
				return new ValueReferenceEmailDto();
			case ValueReferenceType.Username:
				return new ValueReferenceUsernameDto();
			case ValueReferenceType.Dn:
				return new ValueReferenceDnDto();
			default:
				throw new ArgumentOutOfRangeException(nameof(type), type, null);
		}
	}
}
