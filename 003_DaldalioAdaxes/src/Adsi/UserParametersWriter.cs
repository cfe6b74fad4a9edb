/*
 * Collects bytes in an in-memory buffer. Callers write values in the order they need, then call
 * ToArray to get every byte written so far.
 */
using System;
using System.IO;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;

namespace Daldalio.Adaxes.Adsi
{
	internal sealed class UserParametersWriter : IDisposable
	{
		public UserParametersWriter()
		{
			stream = new MemoryStream();
		}

		public void Dispose()
		{
			stream.Dispose();
		}

		public byte[] ToArray()
		{
			return stream.ToArray();
		}

		public void WriteBytes(byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
		}

		public void WriteChar(char value)
		{
			// WCHAR
			WriteInt16((Int16)value);
		}

		public void WriteInt16(Int16 value)
		{
			// short
			byte[] bytes = BitConverter.GetBytes(value);
			WriteBytes(bytes);
		}

		MemoryStream stream;
	}
}
