using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Indicates the directory schema item is not found.
	/// </summary>
	[Serializable]
	public class DirectorySchemaItemNotFoundException : DirectorySchemaException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemNotFoundException"/> class.
		/// </summary>
		public DirectorySchemaItemNotFoundException() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemNotFoundException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public DirectorySchemaItemNotFoundException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemNotFoundException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException"/> parameter is not <c>null</c>, the current exception is raised in a catch block that handles the inner exception.</param>
		public DirectorySchemaItemNotFoundException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemNotFoundException"/> class with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="T:SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="T:StreamingContext" /> that contains contextual information about the source or destination.</param>
	    /// <exception cref="T:ArgumentNullException">The <paramref name="info" /> parameter is null. </exception>
	    /// <exception cref="T:SerializationException">The class name is missing or <see cref="HResult"/> is zero (0). </exception>
		protected DirectorySchemaItemNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
