using System.IO;

using Daldalio.Remoting.Messaging;

namespace Daldalio.Remoting.Serialization;

/// <summary>
/// Defines operations for serialization and deserialization operations.
/// </summary>
public interface IMessageSerializer
{
    /// <summary>
    /// Serializes a <see cref="Message"/>.
    /// </summary>
    /// <param name="message">A <see cref="Message"/> to serialize.</param>
    /// <param name="stream"><see cref="Stream"/> for the <paramref name="message"/> sequent serialization onto underlying stream.</param>
    /// <param name="context">Serialization context allows to resolve delegate serialization issues, for example.</param>
    void Serialize(Message message, Stream stream, IMessageSerializationContext context);

    /// <summary>
    /// Deserializes a <see cref="Message"/>.
    /// </summary>
    /// <param name="stream"><see cref="Stream"/> object containing serialized <see cref="Message"/> object.</param>
    /// <param name="context">Deserialization context allows to resolve delegate serialization issues, for example.</param>
    /// <returns>A <see cref="Message"/> instance.</returns>
    Message Deserialize(Stream stream, IMessageSerializationContext context);
}
