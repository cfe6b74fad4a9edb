using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Raised when schema data cannot be parsed; it derives from SchemaException and keeps the
	/// standard constructors, including the one used for serialization.
	/// </summary>
	[Serializable]
	public class SchemaParseException : SchemaException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaParseException"/> class.
		/// </summary>
		public SchemaParseException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaParseException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public SchemaParseException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaParseException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the <b>innerException</b> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public SchemaParseException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaParseException"/> class.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected SchemaParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
