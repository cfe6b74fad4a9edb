using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

/// <summary>
/// The polymorphic contract of <see cref="WebInterfaceConfigurationDtoBase"/>: each derived type with its <see cref="WebInterfaceConfigurationType"/>
/// value as the type discriminator (read by <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/>).
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(CommonSignInConfigurationDto), (int)WebInterfaceConfigurationType.CommonSignIn)]
[JsonDerivedType(typeof(WebInterfaceConfigurationDto), (int)WebInterfaceConfigurationType.WebInterface)]
public interface IStronglyTypedWebInterfaceConfiguration
{
	/// <summary>
	/// Gets the type that tells the derived types apart.
	/// </summary>
	WebInterfaceConfigurationType Type { get; }
}
