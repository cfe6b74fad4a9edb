using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Parameters;

/// <summary>
/// The polymorphic contract of <see cref="ParameterInfoDtoBase"/>: each derived type with its <see cref="ParameterType"/>
/// value as the type discriminator (read by <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/>).
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(ParameterCheckBoxInfoDto), (int)ParameterType.Check)]
[JsonDerivedType(typeof(ParameterCheckListInfoDto), (int)ParameterType.CheckList)]
[JsonDerivedType(typeof(ParameterDateTimeInfoDto), (int)ParameterType.DateTime)]
[JsonDerivedType(typeof(ParameterDirectoryObjectInfoDto), (int)ParameterType.ADObject)]
[JsonDerivedType(typeof(ParameterListInfoDto), (int)ParameterType.List)]
[JsonDerivedType(typeof(ParameterTextInfoDto), (int)ParameterType.Text)]
[JsonDerivedType(typeof(ParameterPropertyNameInfoDto), (int)ParameterType.PropertyName)]
public interface IStronglyTypedParameterInfo
{
	/// <summary>
	/// Gets the type that tells the derived types apart.
	/// </summary>
	ParameterType Type { get; }
}
