using System.Text.Json.Serialization;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Models.Directory.Criteria;

/// <summary>
/// The polymorphic contract of <see cref="CriteriaItemDtoBase"/>: each derived type with its <see cref="CriteriaItemType"/>
/// value as the type discriminator (read by <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/>).
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(AdvancedCriteriaItemDto), (int)CriteriaItemType.Advanced)]
[JsonDerivedType(typeof(CompoundCriteriaItemDto), (int)CriteriaItemType.Compound)]
[JsonDerivedType(typeof(SimpleCriteriaItemDto), (int)CriteriaItemType.Simple)]
public interface IStronglyTypedCriteriaItem
{
	/// <summary>
	/// Gets the type that tells the derived types apart.
	/// </summary>
	CriteriaItemType Type { get; }
}
