namespace Daldalio.Remoting.Channels.Tcp;

internal class TcpClientChannelSinkParams
{
    /// <summary>
    /// The message serializer to use for the client.
    /// </summary>
    public Serialization.IMessageSerializer MessageSerializer { get; set; } = null!;

    /// <summary>
    /// Required; null! only quiets nullable checks, so the creator must set it.
    /// </summary>
    public Serialization.IMessageSerializationContextProvider SerializationContextProvider { get; set; } = null!;

    /// <summary>
    /// The target (server) service principal name for Kerberos authentication. If not provided 
    /// it will be resolved from the address.
    /// </summary>
    public string? TargetSpn { get; set; }

    /// <summary>
    /// Specifies an uri of the local server used for tunneling requests to the local server instance.
    /// </summary>
    public string? LocalServerBaseUri { get; set; }

    /// <summary>
    /// Indicates if the client should use Kerberos for authentication and encrypted channel for traffic.
    /// </summary>
    public bool Secure { get; set; } = true;

    /// <summary>
    /// The timeout for a socket in cache.
    /// </summary>
    public TimeSpan SocketCacheTimeout { get; set; } = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Retry count for connection related (I/O) failures only. The client doesn't retry any other failure.
    /// </summary>
    public int RetryCount { get; set; } = 1;
}
