/*
 * Provides a seekable read/write stream whose content lives in a list of pooled buffers of one
 * size. The byte at position p sits in chunk p / chunkSize at offset p % chunkSize. Write,
 * WriteByte and SetLength grow the list through EnsureCapacity, which clears each rented chunk.
 * Read stops at length, and WriteTo starts at the first chunk. After disposal the chunks are back
 * in the pool, most members throw ObjectDisposedException, and CanRead, CanSeek and CanWrite
 * return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Daldalio.Remoting.Resources;

namespace Daldalio.Remoting.Utils
{
	/// <summary>
	/// An in-memory stream kept in fixed-size chunks taken from a <see cref="ByteArrayBufferPool"/>.
	/// Growing never copies, and disposing gives the chunks back to the pool.
	/// </summary>
	public sealed class ChunkedMemoryStream : Stream
	{
		private readonly ByteArrayBufferPool bufferPool;
		private readonly List<byte[]> chunks = new List<byte[]>();
		/// <summary>
		/// Taken from the pool once. Every rented chunk has this length, and the division and
		/// modulo indexing depend on that.
		/// </summary>
		private readonly int chunkSize;
		/// <summary>
		/// The logical end of the data. position may lie past it after a seek, and the chunk list
		/// may hold more than length needs after SetLength shrinks it.
		/// </summary>
		private long length;
		private long position;
		private bool disposed;

		public ChunkedMemoryStream(ByteArrayBufferPool bufferPool)
		{
			ExceptionHelper.ThrowIfNull(bufferPool, nameof(bufferPool));

			this.bufferPool = bufferPool;
			chunkSize = bufferPool.BufferSize;
		}

		public override bool CanRead => !disposed;

		public override bool CanSeek => !disposed;

		public override bool CanWrite => !disposed;

		public override long Length
		{
			get
			{
				ThrowIfDisposed();
				return length;
			}
		}

		public override long Position
		{
			get
			{
				ThrowIfDisposed();
				return position;
			}
			set
			{
				ThrowIfDisposed();
				if (value < 0)
					throw new ArgumentOutOfRangeException(nameof(value));
				// A position beyond Length is accepted. No chunk is allocated until a write.
				position = value;
			}
		}

		public override void Flush()
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			CheckBufferArguments(buffer, offset, count);
			ThrowIfDisposed();

			int read = 0;
			// Returns 0 when position is at or past length, which callers treat as the end of the
			// stream.
			while (read < count && position < length)
			{
				// Example with chunkSize 4096, length 9000, position 5000 and count 10000: chunk
				// 1, offset 904, and the first copy takes min(10000, 3192, 4000) = 3192 bytes. The
				// next pass starts at 8192 and copies 808 bytes, so 4000 are read in total.
				int chunkOffset = (int)(position % chunkSize);
				int toCopy = (int)Math.Min(Math.Min(count - read, chunkSize - chunkOffset), length - position);
				Buffer.BlockCopy(chunks[(int)(position / chunkSize)], chunkOffset, buffer, offset + read, toCopy);
				read += toCopy;
				position += toCopy;
			}
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			CheckBufferArguments(buffer, offset, count);
			ThrowIfDisposed();

			// Allocating first guarantees that every chunk the loop indexes already exists.
			EnsureCapacity(position + count);
			int written = 0;
			while (written < count)
			{
				int chunkOffset = (int)(position % chunkSize);
				int toCopy = Math.Min(count - written, chunkSize - chunkOffset);
				Buffer.BlockCopy(buffer, offset + written, chunks[(int)(position / chunkSize)], chunkOffset, toCopy);
				written += toCopy;
				position += toCopy;
			}
			// length grows only to the furthest byte written. Overwriting bytes in the middle
			// leaves it unchanged.
			if (position > length)
				length = position;
		}

		public override void WriteByte(byte value)
		{
			ThrowIfDisposed();

			EnsureCapacity(position + 1);
			chunks[(int)(position / chunkSize)][position % chunkSize] = value;
			position++;
			if (position > length)
				length = position;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			ThrowIfDisposed();

			long newPosition = origin switch
			{
				SeekOrigin.Begin => offset,
				SeekOrigin.Current => position + offset,
				SeekOrigin.End => length + offset,
				_ => throw new ArgumentOutOfRangeException(nameof(origin))
			};
			if (newPosition < 0)
				throw new IOException();
			position = newPosition;
			return position;
		}

		public override void SetLength(long value)
		{
			ThrowIfDisposed();
			if (value < 0)
				throw new ArgumentOutOfRangeException(nameof(value));

			// Shrinking keeps all chunks. Only capacity beyond the existing chunks is rented and
			// cleared.
			EnsureCapacity(value);
			length = value;
		}

		/// <summary>
		/// Writes the whole content, from the first byte whatever the position, to
		/// <paramref name="destination"/>.
		/// </summary>
		public void WriteTo(Stream destination)
		{
			ExceptionHelper.ThrowIfNull(destination, nameof(destination));
			ThrowIfDisposed();

			long left = length;
			foreach (var chunk in chunks)
			{
				if (left <= 0)
					break;
				// Every chunk but the last is written whole. For example, length 9000 with
				// chunkSize 4096 writes 4096, 4096 and 808 bytes, and the break skips chunks left
				// over after a shrink.
				int toWrite = (int)Math.Min(left, chunkSize);
				destination.Write(chunk, 0, toWrite);
				left -= toWrite;
			}
		}

		/// <summary>
		/// Asynchronous <see cref="WriteTo"/>.
		/// </summary>
		public async Task WriteToAsync(Stream destination)
		{
			ExceptionHelper.ThrowIfNull(destination, nameof(destination));
			ThrowIfDisposed();

			long left = length;
			foreach (var chunk in chunks)
			{
				if (left <= 0)
					break;
				int toWrite = (int)Math.Min(left, chunkSize);
				await destination.WriteAsync(chunk, 0, toWrite).ConfigureAwait(false);
				left -= toWrite;
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// The disposed check stops a second Dispose from returning the same chunks to the
				// pool twice.
				if (disposing && !disposed)
				{
					foreach (var chunk in chunks)
						bufferPool.Return(chunk);
					chunks.Clear();
				}
				disposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void EnsureCapacity(long capacity)
		{
			// The long cast keeps chunk count times chunk size from overflowing int.
			while ((long)chunks.Count * chunkSize < capacity)
			{
				// Pooled buffers may hold old data, so bytes past the written length are cleared
				// before they can be read.
				var chunk = bufferPool.Rent();
				Array.Clear(chunk, 0, chunk.Length);
				chunks.Add(chunk);
			}
		}

		private void ThrowIfDisposed()
		{
			if (disposed)
				throw new ObjectDisposedException(null, Strings.ErrorStreamIsClosed);
		}

		private static void CheckBufferArguments(byte[] buffer, int offset, int count)
		{
			ExceptionHelper.ThrowIfNull(buffer, nameof(buffer));
			if (offset < 0)
				throw new ArgumentOutOfRangeException(nameof(offset));
			// Written as buffer.Length - offset < count so that offset + count cannot overflow.
			if (count < 0 || buffer.Length - offset < count)
				throw new ArgumentOutOfRangeException(nameof(count));
		}
	}
}
