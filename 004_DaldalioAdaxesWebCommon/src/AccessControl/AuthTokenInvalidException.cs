using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	/// <summary>
	/// The exception that is thrown when AuthToken value specified in the Adm-authorization header is invalid.
	/// </summary>
	[Serializable]
	public class AuthTokenInvalidException : UnauthorizedAccessException
	{
		/// <summary>Initializes a new instance of the <see cref="AuthTokenInvalidException"/> class.</summary>
		public AuthTokenInvalidException()
		{
		}

		/// <summary>Initializes a new instance of the <see cref="AuthTokenInvalidException"/> class with a specified error message.</summary>
		public AuthTokenInvalidException(string message)
			: base(message)
		{
		}

		/// <summary>Initializes a new instance of the <see cref="AuthTokenInvalidException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.</summary>
		public AuthTokenInvalidException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Serialization constructor; info must not be null.
		/// </summary>
		protected AuthTokenInvalidException([NotNull] SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
