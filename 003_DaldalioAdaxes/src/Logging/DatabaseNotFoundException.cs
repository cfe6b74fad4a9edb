using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// An exception that is thrown database file is not found on the server.
	/// </summary>
	[Serializable]
	public class DatabaseNotFoundException : System.Runtime.InteropServices.COMException
	{
		/// <summary>
		/// Creates a new instance of the <see cref="DatabaseNotFoundException"/> object.
		/// </summary>
		public DatabaseNotFoundException()
		{

		}

		/// <summary>
		/// Creates a new instance of the <see cref="DatabaseNotFoundException"/> object.
		/// </summary>
		/// <param name="message">A message that describes the errors.</param>
		public DatabaseNotFoundException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="DatabaseNotFoundException"/> object.
		/// </summary>
		/// <param name="message">A message that describes the errors.</param>
		/// <param name="inner">The error that is the cause of this exception.</param>
		public DatabaseNotFoundException(string message, Exception inner)
			: base(message, inner)
		{
			// Only this constructor sets the Win32-derived HResult; the other constructors keep
			// the base COMException default.
			HResult = ComHresult.FromWin32(8240);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseNotFoundException"/> class with serialized data.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected DatabaseNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
