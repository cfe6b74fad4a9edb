using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

/// <summary>
/// The polymorphic contract of <see cref="DirectoryObjectReferenceDto"/>: each derived type with its <see cref="DirectoryObjectReferenceType"/>
/// value as the type discriminator (read by <see cref="LegacyPolymorphicJsonConverter{T, TInterfaceType}"/>).
/// </summary>
[JsonPolymorphic]
[JsonDerivedType(typeof(ConcreteDirectoryObjectReferenceDto), (int)DirectoryObjectReferenceType.DirectoryObject)]
[JsonDerivedType(typeof(TemplateDirectoryObjectReferenceDto), (int)DirectoryObjectReferenceType.Template)]
[JsonDerivedType(typeof(UnknownDirectoryObjectReferenceDto), (int)DirectoryObjectReferenceType.UnknownObject)]
[JsonUnknownDerivedType(typeof(UnknownDirectoryObjectReferenceDto))]
public interface IStronglyTypedDirectoryObjectReference
{
	/// <summary>
	/// Gets the type that tells the derived types apart.
	/// </summary>
	DirectoryObjectReferenceType ReferenceType { get; }
}
