namespace Daldalio.Remoting.Serialization;

/// <summary>
/// Provides an instance of <see cref="IMessageSerializationContext"/>.
/// </summary>
public interface IMessageSerializationContextProvider
{
    /// <summary>
    /// Retrieves an instance of <see cref="IMessageSerializationContext"/> for communication purposes between two endpoints.
    /// </summary>
    /// <param name="currentBaseUri">The base URI of the current endpoint.</param>
    /// <param name="destinationBaseUri">The base URI of destination endpoint.</param>
    IMessageSerializationContext GetContext(string currentBaseUri, string destinationBaseUri);
}
