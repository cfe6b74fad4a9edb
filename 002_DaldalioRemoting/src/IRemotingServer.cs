namespace Daldalio.Remoting;

/// <summary>
/// Interface for remoting server implementations.
/// </summary>
public interface IRemotingServer
{
    /// <summary>
    /// Object for Marshal-by-Reference objects out-of-process server activation.
    /// </summary>
    IRemotingClient Client { get; }

    /// <summary>
    /// Server Uri. Provides prefix for activation Uris.
    /// </summary>
    string BaseUri { get; }

    /// <summary>
    /// Registers an object with the server.
    /// </summary>
    /// <param name="obj">The object instance to register.</param>
    void Register(MarshalByRefObjectBase obj);

    /// <summary>
    /// Disconnects a marshaled object and collects garbage.
    /// </summary>
    /// <param name="obj">The MarshalByRefObject to disconnect.</param>
    void Disconnect(MarshalByRefObjectBase obj);

    /// <summary>
    /// Starts listening to the channel.
    /// </summary>
    void StartListening();

    /// <summary>
    /// Stops listening to the channel.
    /// </summary>
    void StopListening();
}
