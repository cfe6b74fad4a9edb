using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// Type discriminator property with <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/> emulates
/// JSON type discriminator as it works in .NET 9+(no dedicated property required), but can also be read if present.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class LegacyTypeDiscriminatorAttribute : Attribute
{
}
