/*
 * Carries remoting messages over TCP for the client, in blocking and async forms that follow the
 * same steps. A send takes a pooled connection keyed by host, port and, when secure, the current
 * Windows user, or else opens a new socket. It serializes the message into a chunked stream, sends
 * it as request type 0, and turns the response type into a message or an exception. An IOException
 * discards the connection and triggers retries; failures after the argument checks and URI parsing
 * come back as a MethodCallResultMessage instead of being thrown.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using Daldalio.Remoting.Messaging;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Channels.Tcp;

/// <summary>
/// Client channel sink processing the actual TCP communication.
/// </summary>
internal class TcpClientChannelSink : ClientChannelSink
{
    /// <summary>
    /// Copies the settings once; with the parameter defaults, retryCount is 1 and pooled sockets
    /// time out after 10 seconds.
    /// </summary>
    public TcpClientChannelSink(TcpClientChannelSinkParams parameters)
    {
        secure = parameters.Secure;
        messageSerializer = parameters.MessageSerializer;
        targetSpn = parameters.TargetSpn;
        retryCount = parameters.RetryCount;
        localServerBaseUri = parameters.LocalServerBaseUri;
        serializationContextProvider = parameters.SerializationContextProvider;

        clientPool = new TcpClientConnectionPool(parameters.SocketCacheTimeout);
    }

    /// <summary>
    /// Validation and URI parsing throw directly, but the outer catch wraps every later exception,
    /// including a non-I/O one raised during a retry. With retryCount 1, if both attempts fail with
    /// IOException, the result carries the first attempt's exception.
    /// </summary>
    public override Message ProcessMessage(string uri, Message message)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(uri, nameof(uri));
        ExceptionHelper.ThrowIfNull(message, nameof(message));

        var parsedUri = new Uri(uri);

        try
        {
            try
            {
                return SendMessageCore(parsedUri, message);
            }
            catch (IOException ex)
            {
                // Retry for connection related issue
                for (var i = 0; i < retryCount; i++)
                {
                    try
                    {
                        return SendMessageCore(parsedUri, message);
                    }
                    catch (IOException)
                    {
                        // Retry failed eat the exception
                    }
                }

                return new MethodCallResultMessage { Exception = ex };
            }
        }
        catch (Exception ex)
        {
            return new MethodCallResultMessage { Exception = ex };
        }
    }

    /// <summary>
    /// Follows the same retry rules as ProcessMessage, but only message is checked; a null uri
    /// makes new Uri throw, which faults the returned task.
    /// </summary>
    public override async Task<Message> ProcessMessageAsync(string uri, Message message)
    {
        ExceptionHelper.ThrowIfNull(message, nameof(message));

        var uriParsed = new Uri(uri);

        try
        {
            return await SendMessageCoreAsync(uriParsed, message).ConfigureAwait(false);
        }
        catch (IOException ex)
        {
            // Retry for connection related issue
            for (var i = 0; i < retryCount; i++)
            {
                try
                {
                    return await SendMessageCoreAsync(uriParsed, message).ConfigureAwait(false);
                }
                catch (IOException)
                {
                    // Retry failed eat the exception
                }
                catch (Exception retryEx)
                {
                    return new MethodCallResultMessage { Exception = retryEx };
                }
            }

            return new MethodCallResultMessage { Exception = ex };
        }
        catch (Exception ex)
        {
            return new MethodCallResultMessage { Exception = ex };
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        clientPool.Dispose();
    }

    private string GetConnectionPoolKey(Uri uri)
    {
        return secure
            ? $"{uri.Host}:{uri.Port}/{WindowsIdentity.GetCurrent().User}"
            : $"{uri.Host}:{uri.Port}";
    }

    /// <summary>
    /// A pooled connection is reused without a DNS lookup; otherwise every resolved address is
    /// passed to Connect, and NoDelay turns off Nagle batching so small requests go out at once.
    /// </summary>
    private ConnectionInfo GetConnection(Uri uri)
    {
        var poolKey = GetConnectionPoolKey(uri);

        var pooledConnection = clientPool.GetClient(poolKey);
        if (pooledConnection != null)
        {
            return new ConnectionInfo(pooledConnection, poolKey);
        }

        var hostAddresses = Dns.GetHostAddresses(uri.DnsSafeHost);

        var addressFamily = GetCommonAddressFamily(hostAddresses);

        // When all addresses share one family the socket is created for that family; a mixed or
        // empty list yields Unknown and the parameterless TcpClient.
        var clientSocket = addressFamily == AddressFamily.Unknown
            ? new TcpClient()
            : new TcpClient(addressFamily);
        clientSocket.NoDelay = true;
        clientSocket.Connect(hostAddresses, uri.Port);

        return new ConnectionInfo(new TcpClientConnection(clientSocket, secure, targetSpn, bufferPool), poolKey);
    }

    private async Task<ConnectionInfo> GetConnectionAsync(Uri uri)
    {
        var poolKey = GetConnectionPoolKey(uri);

        var pooledConnection = clientPool.GetClient(poolKey);
        if (pooledConnection != null)
        {
            return new ConnectionInfo(pooledConnection, poolKey);
        }

        var hostAddresses = await Dns.GetHostAddressesAsync(uri.DnsSafeHost).ConfigureAwait(false);

        var addressFamily = GetCommonAddressFamily(hostAddresses);

        var clientSocket = addressFamily == AddressFamily.Unknown
            ? new TcpClient()
            : new TcpClient(addressFamily);
        clientSocket.NoDelay = true;
        await clientSocket.ConnectAsync(hostAddresses, uri.Port).ConfigureAwait(false);

        return new ConnectionInfo(new TcpClientConnection(clientSocket, secure, targetSpn, bufferPool), poolKey);
    }

    /// <summary>
    /// Two IPv4 addresses give InterNetwork, one IPv4 plus one IPv6 return Unknown at the second
    /// address, and an empty array stays Unknown.
    /// </summary>
    private static AddressFamily GetCommonAddressFamily(IPAddress[] addresses)
    {
        var result = AddressFamily.Unknown;

        foreach (var address in addresses)
        {
            if (result == AddressFamily.Unknown)
            {
                result = address.AddressFamily;
            }
            else if (result != address.AddressFamily)
            {
                return AddressFamily.Unknown;
            }
        }

        return result;
    }

    private Message SendMessageCore(Uri uri, Message message)
    {
        var destinationBaseUri = TcpChannel.BuildBaseUri(uri.Authority);
        var connectionInfo = GetConnection(uri);

        // Only IOException disposes the connection; success and any other exception, such as a
        // remote error decoded from the response, return it to the pool in finally.
        var returnCachedSocket = true;

        try
        {
            var serializationContext = GetSerializationContext(destinationBaseUri);

            TcpResponse response;

            // The serialized stream is disposed once SendRequest returns, so the payload lives
            // only for that call.
            using (var messageStream = new ChunkedMemoryStream(bufferPool))
            {
                messageSerializer.Serialize(message, messageStream, serializationContext);

                var request = new TcpRequest
                {
                    RequestType = 0,
                    Payload = messageStream
                };

                response = connectionInfo.Connection.SendRequest(request);
            }

            // Decoding runs after the request stream is released but still inside the try, so its
            // exceptions follow the same pooling path.
            return GetMessageFromResponse(response, serializationContext);
        }
        catch (IOException)
        {
            // Do not cache socket
            returnCachedSocket = false;
            connectionInfo.Connection.Dispose();

            throw;
        }
        finally
        {
            // Return the client to the pool the moment it is done
            if (returnCachedSocket)
            {
                clientPool.ReturnClient(connectionInfo.PoolKey, connectionInfo.Connection);
            }
        }
    }

    private async Task<Message> SendMessageCoreAsync(Uri uri, Message message)
    {
        var destinationBaseUri = TcpChannel.BuildBaseUri(uri.Authority);
        var connectionInfo = await GetConnectionAsync(uri).ConfigureAwait(false);

        var returnCachedSocket = true;

        try
        {
            var serializationContext = GetSerializationContext(destinationBaseUri);

            TcpResponse response;

            using (var messageStream = new ChunkedMemoryStream(bufferPool))
            {
                messageSerializer.Serialize(message, messageStream, serializationContext);

                var request = new TcpRequest
                {
                    RequestType = 0,
                    Payload = messageStream
                };

                response = await connectionInfo.Connection.SendRequestAsync(request).ConfigureAwait(false);
            }

            return GetMessageFromResponse(response, serializationContext);
        }
        catch (IOException)
        {
            // Do not cache socket
            returnCachedSocket = false;
            connectionInfo.Connection.Dispose();

            throw;
        }
        finally
        {
            // Return the client to the pool the moment it is done
            if (returnCachedSocket)
            {
                clientPool.ReturnClient(connectionInfo.PoolKey, connectionInfo.Connection);
            }
        }
    }

    /// <summary>
    /// Pairs the local server URI, which is null when the client has no server, with the
    /// destination to pick the serialization context.
    /// </summary>
    private IMessageSerializationContext GetSerializationContext(string destinationBaseUri)
    {
        return serializationContextProvider.GetContext(localServerBaseUri, destinationBaseUri);
    }

    /// <summary>
    /// Type 0 carries a serialized message stream, read and disposed here; type 1 carries error
    /// text wrapped in a RemotingException; type 2 carries an exception rethrown as is; any other
    /// type throws a RemotingException.
    /// </summary>
    private Message GetMessageFromResponse(TcpResponse response, IMessageSerializationContext serializationContext)
    {
        Message message;

        switch (response.ResponseType)
        {
            case 0:
                {
                    using var stream = (Stream)response.Payload!; // Must have been set
                    message = messageSerializer.Deserialize(stream, serializationContext);

                    break;
                }
            case 1:
                {
                    throw new RemotingException((string)response.Payload!);
                }
            case 2:
                {
                    throw (Exception)response.Payload!;
                }
            default:
                throw new RemotingException(Strings.ErrorInvalidResponseType);
        }

        return message;
    }

    /// <summary>
    /// Keeps the pool key with the connection so it is returned under the key it was looked up
    /// with.
    /// </summary>
    private readonly struct ConnectionInfo
    {
        public ConnectionInfo(TcpClientConnection connection, string poolKey)
        {
            Connection = connection;
            PoolKey = poolKey;
        }

        public TcpClientConnection Connection { get; }

        public string PoolKey { get; }
    }

    private readonly bool secure;
    private readonly IMessageSerializer messageSerializer;
    private readonly IMessageSerializationContextProvider serializationContextProvider;
    private readonly string? targetSpn;
    /// <summary>
    /// Number of extra attempts after a first IOException; 0 means a single attempt.
    /// </summary>
    private readonly int retryCount;
    private readonly string? localServerBaseUri;

    /// <summary>
    /// Shared by the message streams and by every connection this sink creates.
    /// </summary>
    private readonly ByteArrayBufferPool bufferPool = new (10, 4096);

    private readonly TcpClientConnectionPool clientPool;
}
