namespace Daldalio.Remoting.Channels;

/// <summary>
/// Provides base interface for Channel implementations.
/// </summary>
public interface IChannel
{
    /// <summary>
    /// Creates the first sink in the sink chain responsible for receiving a method call message on the server.
    /// </summary>
    /// <param name="server"><see cref="RemotingServer"/> responsible for server-side configuration.</param>
    ServerChannelSink CreateServerSink(RemotingServer server);

    /// <summary>
    /// Creates a channel sink chain.
    /// </summary>
    /// <param name="client"><see cref="RemotingClient"/> responsible for client-side configuration.</param>
    /// <returns>First sink in the chain.</returns>
    ClientChannelSink CreateClientSink(RemotingClient client);

    /// <summary>
    /// Extracts information from URI.
    /// </summary>
    /// <param name="uri">URI.</param>
    /// <remarks>Example: from specified <paramref name="uri"/> method can return local path (all that goes after host).</remarks>
    /// <exception cref="RemotingException">If uri wasn't usable for this channel.</exception>
    string PrepareUri(string uri);
}
