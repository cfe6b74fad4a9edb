/*
 * An exception carrying the HResult that ComHresult.FromWin32 builds from the
 * ERROR_DS_ATTRIBUTE_OR_VALUE_EXISTS code. The shorter constructors chain to the full one, passing
 * null for the message and the inner exception.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	public class ValueExistsException : DirectoryComException
	{
		private const int ERROR_DS_ATTRIBUTE_OR_VALUE_EXISTS = 8205;

		public ValueExistsException() : this(null) { }
		public ValueExistsException(string message) : this(message, null) { }
		public ValueExistsException(string message, Exception inner)
			: base(message, ComHresult.FromWin32(ERROR_DS_ATTRIBUTE_OR_VALUE_EXISTS), inner) { }
		protected ValueExistsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
