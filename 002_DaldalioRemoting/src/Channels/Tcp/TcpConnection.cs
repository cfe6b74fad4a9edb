/*
 * Provides the shared framing for client and server TCP connections. Each message starts with a
 * 4-byte ASCII preamble and a 2-byte version. Integers are sent as 4 bytes, least significant
 * first. Strings are sent as an int32 byte count followed by UTF-8 bytes. Reads loop until the
 * requested count arrives. A zero-byte read is treated as the peer closing and raises an
 * IOException. One 4-byte scratch buffer is shared by the integer and header helpers, so a
 * connection must run only one read or write at a time.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Channels.Tcp
{
	internal abstract class TcpConnection: IDisposable
	{
		protected static readonly byte[] ProtocolPreamble = Encoding.ASCII.GetBytes(".REM");
		/// <summary>
		/// Only an exact match of both version bytes is accepted; there is no range check.
		/// </summary>
		protected static readonly byte[] ProtocolVersion = { 1, 0 };
		private const int StringReadChunkSize = 4096;

		private readonly TcpClient client;
		private readonly ByteArrayBufferPool bufferPool;
		/// <summary>
		/// Shared scratch for WriteInt32, ReadInt32 and the header reads. Its length of 4 also
		/// equals the preamble length.
		/// </summary>
		private readonly byte[] byteBuffer = new byte[4];

		protected TcpConnection(TcpClient client, ByteArrayBufferPool bufferPool)
		{
			this.client = client;
			this.bufferPool = bufferPool;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected TcpClient Client => client;

		protected ByteArrayBufferPool BufferPool => bufferPool;

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				client.Dispose();
			}
		}

		protected static void WritePreambleAndVersion(Stream stream)
		{
			stream.Write(ProtocolPreamble, 0, ProtocolPreamble.Length);
			stream.Write(ProtocolVersion, 0, ProtocolVersion.Length);
		}

		/// <summary>
		/// Little-endian: 300 is written as 0x2C, 0x01, 0x00, 0x00.
		/// </summary>
		protected void WriteInt32(int value, Stream stream)
		{
			byteBuffer[0] = (byte)value;
			byteBuffer[1] = (byte)(value >> 8);
			byteBuffer[2] = (byte)(value >> 16);
			byteBuffer[3] = (byte)(value >> 24);
			stream.Write(byteBuffer, 0, 4);
		}

		protected static Task CopyStreamToAsync(Stream source, Stream destination)
		{
			// Pooled ChunkedMemoryStream instances write their own chunks out. Any other stream is
			// copied from its current position to its end.
			if (source is ChunkedMemoryStream memoryStream)
			{
				return memoryStream.WriteToAsync(destination);
			}
			return source.CopyToAsync(destination);
		}

		protected static void CopyStreamTo(Stream source, Stream destination)
		{
			if (source is ChunkedMemoryStream memoryStream)
			{
				memoryStream.WriteTo(destination);
			}
			else
			{
				source.CopyTo(destination);
			}
		}

		protected async Task ReadPreambleAndVersionAsync(Stream stream)
		{
			ValidatePreamble(await ReadFullyFromStreamAsync(stream, byteBuffer, 0, byteBuffer.Length).ConfigureAwait(false), byteBuffer);
			ValidateVersion(await ReadFullyFromStreamAsync(stream, byteBuffer, 0, ProtocolVersion.Length).ConfigureAwait(false), byteBuffer);
		}

		protected void ReadPreambleAndVersion(Stream stream)
		{
			// Reads exactly 4 preamble bytes, then reuses the front of the same buffer for the 2
			// version bytes.
			ValidatePreamble(ReadFullyFromStream(stream, byteBuffer, 0, byteBuffer.Length), byteBuffer);
			ValidateVersion(ReadFullyFromStream(stream, byteBuffer, 0, ProtocolVersion.Length), byteBuffer);
		}

		protected async Task<int> ReadInt32Async(Stream stream)
		{
			// Reads until all four bytes have arrived.
			await ReadFullyFromStreamAsync(stream, byteBuffer, 0, 4).ConfigureAwait(false);
			return (byteBuffer[0]) |
				(byteBuffer[1] << 8) |
				(byteBuffer[2] << 16) |
				(byteBuffer[3] << 24);
		}

		protected int ReadInt32(Stream stream)
		{
			ReadFullyFromStream(stream, byteBuffer, 0, 4);
			return (byteBuffer[0]) |
				(byteBuffer[1] << 8) |
				(byteBuffer[2] << 16) |
				(byteBuffer[3] << 24);
		}

		protected async Task<string> ReadStringAsync(Stream stream)
		{
			// A negative length is rejected. A length of zero returns the empty string without
			// reading further.
			int length = await ReadInt32Async(stream).ConfigureAwait(false);
			if (length == 0)
			{
				return string.Empty;
			}
			if (length < 0)
			{
				throw new ProtocolErrorException("Invalid string length.");
			}
			using var buffer = new MemoryStream();
			// The chunk is at most 4096 bytes, and the buffer grows only as bytes arrive. For a
			// length of 10000, the reads are capped at 4096, 4096 and then 1808 bytes.
			var chunk = new byte[Math.Min(length, StringReadChunkSize)];
			int remaining = length;
			while (remaining > 0)
			{
				int read = await ReadFromStreamAsync(stream, chunk, 0, Math.Min(remaining, chunk.Length)).ConfigureAwait(false);
				buffer.Write(chunk, 0, read);
				remaining -= read;
			}
			// Decodes only the written bytes. GetBuffer can return a larger backing array.
			return Encoding.UTF8.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
		}

		protected string ReadString(Stream stream)
		{
			int length = ReadInt32(stream);
			if (length == 0)
			{
				return string.Empty;
			}
			if (length < 0)
			{
				throw new ProtocolErrorException("Invalid string length.");
			}
			using var buffer = new MemoryStream();
			var chunk = new byte[Math.Min(length, StringReadChunkSize)];
			int remaining = length;
			while (remaining > 0)
			{
				int read = ReadFromStream(stream, chunk, 0, Math.Min(remaining, chunk.Length));
				buffer.Write(chunk, 0, read);
				remaining -= read;
			}
			return Encoding.UTF8.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
		}

		protected void WriteString(string str, Stream outputStream)
		{
			// Null and empty strings are both sent as length 0, so the reader gets an empty string
			// back for either.
			if (string.IsNullOrEmpty(str))
			{
				WriteInt32(0, outputStream);
				return;
			}
			byte[] strBytes = Encoding.UTF8.GetBytes(str);
			WriteInt32(strBytes.Length, outputStream);
			outputStream.Write(strBytes, 0, strBytes.Length);
		}

		private static void ValidatePreamble(int countBytes, byte[] bytes)
		{
			bool valid = false;
			if (countBytes == ProtocolPreamble.Length)
			{
				valid = true;
				for (int index = 0; index < ProtocolPreamble.Length; index++)
				{
					if (ProtocolPreamble[index] == bytes[index])
					{
						continue;
					}
					valid = false;
					break;
				}
			}
			if (!valid)
			{
				throw new ProtocolErrorException(Strings.ErrorMissingPreamble);
			}
		}

		private static int ReadFromStream(Stream stream, byte[] buffer, int offset, int count)
		{
			// Read may return fewer than count bytes. Callers that need an exact amount use
			// ReadFullyFromStream.
			int countBytesRead = stream.Read(buffer, offset, count);
			if (countBytesRead == 0)
			{
				throw new IOException(Strings.ErrorConnectionWasClosed);
			}
			return countBytesRead;
		}

		private static async Task<int> ReadFromStreamAsync(Stream stream, byte[] buffer, int offset, int count)
		{
			int countBytesRead = await stream.ReadAsync(buffer, offset, count).ConfigureAwait(false);
			if (countBytesRead == 0)
			{
				throw new IOException(Strings.ErrorConnectionWasClosed);
			}
			return countBytesRead;
		}

		private static int ReadFullyFromStream(Stream stream, byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				// Advances the offset by each partial read until count bytes are filled. If the
				// stream closes first, ReadFromStream throws instead.
				total += ReadFromStream(stream, buffer, offset + total, count - total);
			}
			return total;
		}

		private static async Task<int> ReadFullyFromStreamAsync(Stream stream, byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				total += await ReadFromStreamAsync(stream, buffer, offset + total, count - total).ConfigureAwait(false);
			}
			return total;
		}

		private static void ValidateVersion(int countBytes, byte[] bytes)
		{
			// On a mismatch, the received bytes are reported as major.minor in the exception
			// message.
			bool valid = countBytes == ProtocolVersion.Length && ProtocolVersion[0] == bytes[0] && ProtocolVersion[1] == bytes[1];
			if (!valid)
			{
				var remoteVersion = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}.{1}", bytes[0], bytes[1]);
				throw new ProtocolErrorException(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorProtocolVersionUnknown, remoteVersion));
			}
		}
	}
}
