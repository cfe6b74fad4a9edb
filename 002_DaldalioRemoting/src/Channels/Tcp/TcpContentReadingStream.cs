using System;
using System.IO;

namespace Daldalio.Remoting.Channels.Tcp
{
	/// <summary>
	/// Exposes exactly the byte count given in the frame as a read-only, forward-only stream over
	/// the shared connection stream.
	/// </summary>
	internal class TcpContentReadingStream: Stream
	{
		private readonly Stream source;
		private int bytesLeft;

		public TcpContentReadingStream(Stream source, int bytesLeft)
		{
			this.source = source;
			this.bytesLeft = bytesLeft;
		}

		/// <summary>
		/// Returns true if end of stream have been read before.
		/// </summary>
		/// <value>true if ended</value>
		/// <remarks>
		/// If false, it means that end of stream does not have been read yet, but it <i>can</i>
		/// be read anytime, as there is enough data for one.
		/// </remarks>
		public virtual bool FoundEnd => bytesLeft == 0;

		#region Base overrides

		public override bool CanRead => true;

		public override bool CanSeek => false;

		public override bool CanWrite => false;

		public override long Length => throw new NotSupportedException();

		public override long Position
		{
			get => throw new NotSupportedException();
			set => throw new NotSupportedException();
		}

		public override void Flush()
		{
			throw new NotSupportedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (bytesLeft == 0)
			{
				return 0;
			}
			// Reads are capped at the bytes remaining, so the next frame's header is never
			// consumed.
			int read = source.Read(buffer, offset, Math.Min(bytesLeft, count));
			if (read > 0)
			{
				bytesLeft -= read;
			}
			return read;
		}

		public override int ReadByte()
		{
			if (bytesLeft == 0)
			{
				return -1;
			}
			// Counted before the read, so reaching end of stream still uses up one byte of the
			// count.
			bytesLeft--;
			return source.ReadByte();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!disposing)
				{
					return;
				}
				// Disposing drains the rest of the content, leaving the shared stream at the next
				// frame boundary.
				ReadToEnd();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion Base overrides

		public void ReadToEnd()
		{
			var buffer = new byte[64];
			while (Read(buffer, 0, 64) > 0)
			{
			}
		}
	}
}
