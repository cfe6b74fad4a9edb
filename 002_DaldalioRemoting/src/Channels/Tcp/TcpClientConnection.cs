/*
 * Sends one request at a time over one client TCP socket and reads back the matching response. The
 * network stream is opened on the first request and reused after that. When secure mode is on,
 * that stream is a client-authenticated NegotiateStream. Each request is a header built in a
 * pooled buffer, followed by the payload stream. The reply is then checked against the protocol
 * preamble and version and decoded by its one-byte response type. A success response returns a
 * length-limited stream over the same socket. The caller must consume and dispose that stream
 * before the next request, because the connection cannot send again until the previous response
 * body has been read.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading.Tasks;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Channels.Tcp
{
	internal class TcpClientConnection: TcpConnection
	{
		private readonly bool secure;
		private readonly string targetSpn;

		/// <summary>
		/// Starts as null. GetNetworkStream sets it on the first request and reuses it for every
		/// later request. Dispose closes it before the base class disposes the TcpClient.
		/// </summary>
		private Stream networkStream;

		public TcpClientConnection(TcpClient client,
			bool secure,
			string targetSpn,
			ByteArrayBufferPool bufferPool)
			: base(client, bufferPool)
		{
			this.secure = secure;
			this.targetSpn = targetSpn;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && networkStream != null)
			{
				networkStream.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Writes the header and payload, then blocks until the response header has been read. For
		/// a success response, the body is left on the socket, behind the returned
		/// TcpContentReadingStream.
		/// </summary>
		public TcpResponse SendRequest(TcpRequest request)
		{
			Stream networkStream = GetNetworkStream();
			// The payload must be a Stream whose Length is available, because that length is sent
			// ahead of the bytes.
			var contentStream = (Stream)request.Payload;
			using (var bufferStream = new ChunkedMemoryStream(BufferPool))
			{
				// The header is 4 preamble bytes, 2 version bytes, 1 type byte and a 4-byte
				// length. That makes 11 bytes, written in one copy before the payload.
				WritePreambleAndVersion(bufferStream);
				bufferStream.WriteByte(TcpRequest.TypeNormal);
				var contentLength = (int)contentStream.Length;
				WriteInt32(contentLength, bufferStream);
				CopyStreamTo(bufferStream, networkStream); //stream will be closed in dispose
			}
			CopyStreamTo(contentStream, networkStream);

			// The reply must start with the same preamble and version, or a ProtocolErrorException
			// is raised.
			ReadPreambleAndVersion(networkStream);

			byte responseType = ReadResponseType(networkStream);
			switch (responseType)
			{
			case TcpResponse.TypeSuccess:
				int contentLength = ReadInt32(networkStream);
				return new TcpResponse
				{
					ResponseType = TcpResponse.TypeSuccess,
					Payload = new TcpContentReadingStream(networkStream, contentLength)
				};
			case TcpResponse.TypeErrorLegacy:
				string errorLegacy = ReadString(networkStream);
				return new TcpResponse { ResponseType = TcpResponse.TypeErrorLegacy, Payload = errorLegacy };
			case TcpResponse.TypeError:
				// The error reply carries an int32 code followed by a length-prefixed UTF-8
				// message. Both are turned into an exception object returned as the payload, not
				// thrown.
				var errorCode = (RemotingErrorCode)ReadInt32(networkStream);
				string errorMessage = ReadString(networkStream);
				return new TcpResponse
				{
					ResponseType = TcpResponse.TypeError,
					Payload = RemotingException.Create(errorCode, errorMessage)
				};
			default:
				throw new RemotingException(Strings.ErrorInvalidResponseType);
			}
		}

		/// <summary>
		/// Same wire sequence as SendRequest, with the copies and multi-byte reads awaited.
		/// </summary>
		public async Task<TcpResponse> SendRequestAsync(TcpRequest request)
		{
			Stream networkStreamLocal = GetNetworkStream();
			var contentStream = (Stream)request.Payload;
			using (var bufferStream = new ChunkedMemoryStream(BufferPool))
			{
				WritePreambleAndVersion(bufferStream);
				bufferStream.WriteByte(TcpRequest.TypeNormal);
				var contentLength = (int)contentStream.Length;
				WriteInt32(contentLength, bufferStream);
				await CopyStreamToAsync(bufferStream, networkStreamLocal).ConfigureAwait(false); //stream will be closed in dispose
			}
			await CopyStreamToAsync(contentStream, networkStreamLocal).ConfigureAwait(false);

			await ReadPreambleAndVersionAsync(networkStreamLocal).ConfigureAwait(false);

			// Only the single response-type byte is read with the synchronous ReadResponseType.
			byte responseType = ReadResponseType(networkStreamLocal);
			switch (responseType)
			{
			case TcpResponse.TypeSuccess:
				int contentLength = await ReadInt32Async(networkStreamLocal).ConfigureAwait(false);
				return new TcpResponse
				{
					ResponseType = TcpResponse.TypeSuccess,
					Payload = new TcpContentReadingStream(networkStreamLocal, contentLength)
				};
			case TcpResponse.TypeErrorLegacy:
				string errorLegacy = await ReadStringAsync(networkStreamLocal).ConfigureAwait(false);
				return new TcpResponse { ResponseType = TcpResponse.TypeErrorLegacy, Payload = errorLegacy };
			case TcpResponse.TypeError:
				var errorCode = (RemotingErrorCode)await ReadInt32Async(networkStreamLocal).ConfigureAwait(false);
				string errorMessage = await ReadStringAsync(networkStreamLocal).ConfigureAwait(false);
				return new TcpResponse
				{
					ResponseType = TcpResponse.TypeError,
					Payload = RemotingException.Create(errorCode, errorMessage)
				};
			default:
				throw new RemotingException(Strings.ErrorInvalidResponseType);
			}
		}

		private Stream GetNetworkStream()
		{
			if (networkStream == null)
			{
				networkStream = InitNetworkStream(Client);
			}
			return networkStream;
		}

		/// <summary>
		/// In secure mode, authentication happens once here on the first request. It uses the
		/// process's default credentials, an empty SPN when targetSpn is null, encryption plus
		/// signing, and identification-level impersonation.
		/// </summary>
		private Stream InitNetworkStream(TcpClient tcpClient)
		{
			NetworkStream networkStream = tcpClient.GetStream();
			if (!secure)
			{
				return networkStream;
			}
			var negotiateStream = new NegotiateStream(networkStream);
			negotiateStream.AuthenticateAsClient(
				(NetworkCredential)CredentialCache.DefaultCredentials,
				targetSpn ?? string.Empty,
				ProtectionLevel.EncryptAndSign,
				TokenImpersonationLevel.Identification
				);
			return negotiateStream;
		}

		private static byte ReadResponseType(Stream stream)
		{
			// ReadByte returns -1 at end of stream. A closed socket is therefore reported as an
			// invalid response type.
			int value = stream.ReadByte();
			if (value < 0)
			{
				throw new RemotingException(Strings.ErrorInvalidResponseType);
			}
			return (byte)value;
		}
	}
}
