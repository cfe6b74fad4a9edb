using System;
using System.Collections.Concurrent;

namespace Daldalio.Remoting.Utils
{
	/// <summary>
	/// A thread-safe pool of equally sized byte buffers. At most <c>maxBuffers</c> returned buffers
	/// are kept; the rest are left to the garbage collector.
	/// </summary>
	public sealed class ByteArrayBufferPool
	{
		private readonly ConcurrentBag<byte[]> buffers = new ConcurrentBag<byte[]>();
		private readonly int maxBuffers;
		private readonly int bufferSize;

		public ByteArrayBufferPool(int maxBuffers, int bufferSize)
		{
			if (maxBuffers < 0)
				throw new ArgumentOutOfRangeException(nameof(maxBuffers));
			if (bufferSize <= 0)
				throw new ArgumentOutOfRangeException(nameof(bufferSize));

			this.maxBuffers = maxBuffers;
			this.bufferSize = bufferSize;
		}

		/// <summary>
		/// The length of every buffer handed out.
		/// </summary>
		public int BufferSize => bufferSize;

		/// <summary>
		/// Takes a pooled buffer, or a new one when the pool is empty.
		/// </summary>
		public byte[] Rent()
		{
			return buffers.TryTake(out var buffer) ? buffer : new byte[bufferSize];
		}

		/// <summary>
		/// Gives a buffer back. Buffers of another size are not kept.
		/// </summary>
		public void Return(byte[] buffer)
		{
			ExceptionHelper.ThrowIfNull(buffer, nameof(buffer));

			if (buffer.Length == bufferSize && buffers.Count < maxBuffers)
				buffers.Add(buffer);
		}
	}
}
