using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Raised when a class, an attribute or a structural object class cannot be found in the
	/// schema. The query code catches it to treat a missing main class as absent.
	/// </summary>
	[Serializable]
	public class SchemaItemNotFoundException : SchemaException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaItemNotFoundException"/> class.
		/// </summary>
		public SchemaItemNotFoundException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaItemNotFoundException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public SchemaItemNotFoundException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaItemNotFoundException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the <b>innerException</b> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public SchemaItemNotFoundException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaItemNotFoundException"/> class.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected SchemaItemNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
