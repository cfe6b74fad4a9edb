using System;

namespace Daldalio.Remoting.Serialization.Binary;

/// <summary>
/// Implementations decide whether a given delegate may be serialized.
/// </summary>
public interface IDelegateValidator
{
    /// <summary>
    /// Raises an exception if delegates should not be serialized.
    /// </summary>
    /// <exception cref="SerializationException"></exception>
    void ValidateDelegate(Delegate del);
}
