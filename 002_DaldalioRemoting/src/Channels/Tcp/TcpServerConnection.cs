/*
 * Serves one accepted TCP client on the server side by reading framed requests and writing framed
 * responses over a stream that is set up on first use. When secure is set, that stream is a
 * NegotiateStream that authenticates the client as server with EncryptAndSign, bounded by
 * authTimeout, and records the remote Windows identity. Every frame starts with the inherited
 * preamble and version, then a one-byte type. Request type 0 carries a 32-bit length and a payload
 * wrapped in TcpContentReadingStream with that length. Response type 0 carries content, 1 a path
 * string, and 2 an error code with a message.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading.Tasks;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Channels.Tcp;

internal class TcpServerConnection : TcpConnection
{
    private readonly bool secure;
    private readonly TimeSpan authTimeout;

    /// <summary>
    /// Set only after secure authentication succeeds; it stays null when secure is false.
    /// </summary>
    private WindowsIdentity remoteIdentity;
    /// <summary>
    /// Created by the first read or send through GetNetworkStreamAsync and reused for later frames;
    /// disposed together with the connection.
    /// </summary>
    private Stream networkStream;

    public TcpServerConnection(TcpClient client, bool secure, TimeSpan authTimeout, ByteArrayBufferPool bufferPool) :
        base(client, bufferPool)
    {
        this.secure = secure;
        this.authTimeout = authTimeout;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            networkStream?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Identity of the remote user. May be <c>null</c> if authentication is not enabled.
    /// </summary>
    public WindowsIdentity RemoteIdentity => remoteIdentity;

    public async Task<TcpRequest> ReadNextRequestAsync()
    {
        Stream networkStreamLocal = await GetNetworkStreamAsync().ConfigureAwait(false);

        await ReadPreambleAndVersionAsync(networkStreamLocal).ConfigureAwait(false);

        // A request type other than 0, or end of stream before the type byte, ends in
        // RemotingException and yields no request.
        byte requestType = ReadRequestType(networkStreamLocal);

        switch (requestType)
        {
            case 0:
                int length = await ReadInt32Async(networkStreamLocal).ConfigureAwait(false);

                return new TcpRequest
                {
                    RequestType = requestType,
                    Payload = new TcpContentReadingStream(networkStreamLocal, length)
                };

            default:
                throw new RemotingException(Resources.Strings.ErrorInvalidRequestType);
        }
    }

    public async Task SendResponseAsync(TcpResponse response)
    {
        Stream networkStreamLocal = await GetNetworkStreamAsync().ConfigureAwait(false);

        await SendResponseAsync(response, networkStreamLocal).ConfigureAwait(false);
    }

    private async Task SendResponseAsync(TcpResponse response, Stream outputStream)
    {
        switch (response.ResponseType)
        {
            // The header is built in a pooled ChunkedMemoryStream and copied out in one step; the
            // content stream is then copied directly after it, so the payload itself is never
            // buffered.
            case 0:
                Stream contentStream = (Stream)response.Payload;
                using (var bufferStream = new ChunkedMemoryStream(BufferPool))
                {
                    WritePreambleAndVersion(bufferStream);

                    bufferStream.WriteByte(response.ResponseType);

                    int contentLength = (int)contentStream.Length;
                    WriteInt32(contentLength, bufferStream);
                    await TcpConnection.CopyStreamToAsync(bufferStream, outputStream).ConfigureAwait(false);
                }

                await TcpConnection.CopyStreamToAsync(contentStream, outputStream).ConfigureAwait(false);
                break;


            case 1:
                string path = (string)response.Payload;
                using (var bufferStream = new ChunkedMemoryStream(BufferPool))
                {
                    WritePreambleAndVersion(bufferStream);

                    bufferStream.WriteByte(response.ResponseType);
                    WriteString(path, bufferStream);

                    await TcpConnection.CopyStreamToAsync(bufferStream, outputStream).ConfigureAwait(false);
                }
                break;


            case 2:
                Exception ex = (Exception)response.Payload;
                // An exception that is not a RemotingException is reported with the Generic code.
                // Only its message and code reach the client, not its type or inner exceptions.
                var errorCode = RemotingErrorCode.Generic;
                if (ex is RemotingException remotingEx)
                {
                    errorCode = remotingEx.ErrorCode;
                }
                string errorMessage = ex.Message;

                using (var bufferStream = new ChunkedMemoryStream(BufferPool))
                {
                    WritePreambleAndVersion(bufferStream);

                    bufferStream.WriteByte(response.ResponseType);
                    WriteInt32((int)errorCode, bufferStream);
                    WriteString(errorMessage, bufferStream);

                    await TcpConnection.CopyStreamToAsync(bufferStream, outputStream).ConfigureAwait(false);
                }
                break;


            default:
                // In release builds an unknown type writes nothing to the stream.
                Debug.Fail("Unknown response type.");
                break;
        }
    }

    private static byte ReadRequestType(Stream stream)
    {
        int requestType = stream.ReadByte();
        // ReadByte returns -1 at end of stream, so a closed connection is reported as an invalid
        // request type.
        if (requestType < 0)
        {
            throw new RemotingException(Resources.Strings.ErrorInvalidRequestType);
        }
        return (byte)requestType;
    }

    private async Task<Stream> GetNetworkStreamAsync()
    {
        // If initialization throws, the field stays null and the next call tries authentication
        // again.
        if (networkStream is null)
        {
            networkStream = await InitNetworkStreamAsync().ConfigureAwait(false);
        }
        return networkStream;
    }


    private async Task<Stream> InitNetworkStreamAsync()
    {
        Stream clientStream = Client.GetStream();
        if (!secure)
        {
            return clientStream;
        }

        NegotiateStream negotiateStream = null;
        try
        {
            negotiateStream = new NegotiateStream(clientStream);

            Task authTask = negotiateStream.AuthenticateAsServerAsync((NetworkCredential)CredentialCache.DefaultCredentials,
                ProtectionLevel.EncryptAndSign, TokenImpersonationLevel.Identification);

            // The delay races the authentication. On timeout the authentication task is left
            // running, and the OperationCanceledException goes to the catch below like any other
            // failure.
            await Task.WhenAny(authTask, Task.Delay(authTimeout)).ConfigureAwait(false);
            if (!authTask.IsCompleted)
            {
                throw new OperationCanceledException(Resources.Strings.TimeoutPeriodExpired);
            }

            remoteIdentity = (WindowsIdentity)negotiateStream.RemoteIdentity;

            return negotiateStream;
        }
        catch (Exception ex)
        {
            // The failure is reported over the raw clientStream, because negotiation did not
            // complete. Errors while sending it are swallowed, so the caller always sees the
            // original cause wrapped in RemotingException.
            string errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Strings.ErrorServerAuthFailTemplate, ex.Message);
            try
            {
                var response = new TcpResponse
                {
                    ResponseType = 2,
                    Payload = new RemotingException(errorMessage)
                };

                // Send error information to client
                await SendResponseAsync(response, clientStream).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Ignore exceptions from this operation
            }

            negotiateStream?.Dispose();

            throw new RemotingException(errorMessage, ex);
        }
    }
}
