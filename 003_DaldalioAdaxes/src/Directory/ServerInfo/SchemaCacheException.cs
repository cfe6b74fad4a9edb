using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Raised for schema cache failures; it derives from SchemaException, so handlers for that base
	/// type catch it too. The serialization constructor is needed so the exception can cross
	/// serialization boundaries.
	/// </summary>
	[Serializable]
	public class SchemaCacheException : SchemaException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaCacheException"/> class.
		/// </summary>
		public SchemaCacheException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaCacheException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public SchemaCacheException(string message) : base(message) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaCacheException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the <b>innerException</b> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		public SchemaCacheException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaCacheException"/> class.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected SchemaCacheException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
