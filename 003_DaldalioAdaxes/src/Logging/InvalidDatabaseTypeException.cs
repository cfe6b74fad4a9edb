using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// An exception that is thrown when the database engine of attached database file does not match the version of the database engine.
	/// </summary>
	[Serializable]
	public class InvalidDatabaseTypeException : System.Runtime.InteropServices.COMException
	{
		/// <summary>
		/// Creates a new instance of the <see cref="InvalidDatabaseTypeException"/> object.
		/// </summary>
		public InvalidDatabaseTypeException()
		{

		}

		/// <summary>
		/// Creates a new instance of the <see cref="InvalidDatabaseTypeException"/> object.
		/// </summary>
		/// <param name="message">A message that describes the error.</param>
		public InvalidDatabaseTypeException(string message) :
			base(message)
		{

		}

		/// <summary>
		/// Creates a new instance of the <see cref="InvalidDatabaseTypeException"/> object.
		/// </summary>
		/// <param name="message">A message that describes the error.</param>
		/// <param name="inner">The error that is the cause of this exception.</param>
		public InvalidDatabaseTypeException(string message, Exception inner)
			: base(message, inner)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidDatabaseTypeException"/> class with serialized data.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected InvalidDatabaseTypeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
