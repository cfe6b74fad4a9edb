using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// An exception that is thrown when an unclassifiable external database failure has occurred.
	/// </summary>
	[Serializable]
	public class ExternalDatabaseException : System.Runtime.InteropServices.COMException
	{
		/// <summary>
		/// Creates a new instance of the <see cref="ExternalDatabaseException"/> object.
		/// </summary>
		public ExternalDatabaseException()
		{
			// Every non-serialization constructor sets the same Win32-derived HResult, so callers
			// can match on it whatever the message.
			HResult = ComHresult.FromWin32(8245);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ExternalDatabaseException"/> object.
		/// </summary>
		/// <param name="message">A message that describes the error.</param>
		/// <param name="inner">The error that is the cause of this exception.</param>
		public ExternalDatabaseException(string message, Exception inner)
			: base(message, inner)
		{
			HResult = ComHresult.FromWin32(8245);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ExternalDatabaseException"/> object.
		/// </summary>
		/// <param name="message">A message that describes the error.</param>
		public ExternalDatabaseException(string message) : base(message)
		{
			HResult = ComHresult.FromWin32(8245);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExternalDatabaseException"/> class with serialized data.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected ExternalDatabaseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
