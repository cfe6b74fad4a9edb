/*
 * Abstract base for sign-in redirection conditions, with an id and a Type fixed by each class. Its
 * converter names "type" as the discriminator property and maps the integer found there to a
 * concrete condition class.
 */
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

[JsonConverter(typeof(RedirectionConditionDtoBaseJsonConverter))]
public abstract class RedirectionConditionDtoBase
{
	public abstract RedirectionConditionType Type { get; }

	public string Id { get; set; }
}

public class RedirectionConditionDtoBaseJsonConverter : PolymorphicEmulatorJsonConvertor<RedirectionConditionDtoBase>
{
	protected override string DiscriminatorPropName => "type";

	protected override Type GetValueType(TypeDiscriminatorValue discriminatorType)
	{
		// The integer is cast to the enum. Any value without a listed arm, such as Unknown or an
		// unlisted number, yields UnknownRedirectionConditionDto.
		return (RedirectionConditionType)discriminatorType.ValueInt.Value switch
		{
			RedirectionConditionType.GroupMember => typeof(GroupMemberRedirectionConditionDto),
			RedirectionConditionType.BusinessUnitMember => typeof(BusinessUnitRedirectionConditionDto),
			RedirectionConditionType.PropertyRelationValue => typeof(AttrOperatorValueRedirectionConditionDto),
			RedirectionConditionType.SpecificUser => typeof(UserRedirectionConditionDto),
			RedirectionConditionType.Location => typeof(LocationRedirectionConditionDto),
			_ => typeof(UnknownRedirectionConditionDto),
		};
	}
}

/// <summary>
/// Fallback class; its Type reports Unknown no matter which integer selected it.
/// </summary>
public class UnknownRedirectionConditionDto : RedirectionConditionDtoBase
{
	public override RedirectionConditionType Type => RedirectionConditionType.Unknown;
}
