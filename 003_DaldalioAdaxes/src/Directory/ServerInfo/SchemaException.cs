using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Base type for all schema errors here, so callers can catch schema failures with one handler.
	/// It is serializable, and the protected constructor restores it from serialized data.
	/// </summary>
	[Serializable]
	public class SchemaException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaException"/> class.
		/// </summary>
		public SchemaException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public SchemaException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the <b>innerException</b> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public SchemaException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaException"/> class.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected SchemaException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
