using System;

namespace Daldalio.Adaxes.Directory.Serialization
{
	/// <summary>
	/// The class instances of which you can serialize to directory.
	/// </summary>
	/// <seealso cref="DirectorySerializableMemberAttribute"/>
	/// <remarks>
	/// The class marked with this attribute should also be marked with <see cref="System.SerializableAttribute"/>.
	/// Don't use XmlSerialization with this class. It's incompatible.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DirectorySerializableAttribute : Attribute
	{
	}
}
