using System;
using System.DirectoryServices;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Ldap
{
	/// <summary>
	/// The exception that is thrown when the LDAP distinguished name (DN) format is invalid.
	/// </summary>
	[Serializable]
	public class InvalidDNException : FormatException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidDNException"/> class.
		/// </summary>
		public InvalidDNException()
			: base(Strings.ErrorInvalidDN)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidDNException"/> class
		/// with a specified error message.
		/// </summary>
		/// <param name="message">A message that describes the error.</param>
		public InvalidDNException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidDNException"/> class
		/// with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">A message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		public InvalidDNException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidDNException"/> class
		/// with a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		public InvalidDNException(Exception innerException)
			: base(Strings.ErrorInvalidDN, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidDNException"/> class with serialized data.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected InvalidDNException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
