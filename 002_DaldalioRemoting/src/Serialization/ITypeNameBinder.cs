using System;
using System.Reflection;

namespace Daldalio.Remoting.Serialization;

/// <summary>
/// An interface to control type serialization.
/// </summary>
public interface ITypeNameBinder
{
    /// <summary>
    /// Determines if a serialization is acceptable for a type and an assembly.
    /// </summary>
    /// <param name="typeName">Serializable type name.</param>
    /// <param name="assemblyName">Serializable type assembly. This value may be null.</param>
    /// <returns><c>true</c> if a type should not be serialized and instead a <see cref="ObjRef"/> to be created.</returns>
    bool IsInBlackList(string typeName, AssemblyName assemblyName);

    /// <summary>
    /// This method is invoked on deserialization operations.
    /// </summary>
    /// <param name="typeName">FullName of a <see cref="Type"/> to deserialize.</param>
    /// <param name="assemblyName">Deserializable <see cref="Type"/> assembly name. This value may be null.</param>
    /// <param name="suppressException"><c>false</c> - throw an exception if type not found. <c>true</c> otherwise.</param>
    /// <remarks>This method requires deserializing code to have <see cref="SecurityPermissionFlag.SerializationFormatter"/> permission.</remarks>
    Type BindToType(string typeName, AssemblyName assemblyName, bool suppressException);
}
