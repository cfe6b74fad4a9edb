using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// The exception that is thrown, when connector establishing is failed. 
	/// </summary>
	[Serializable]
	public class SecureConnectionEstablishException : ServiceUnavailableException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SecureConnectionEstablishException" /> class.
		/// </summary>
		public SecureConnectionEstablishException() { }
		/// <summary>
		/// Initializes a new instance of the <see cref="SecureConnectionEstablishException" /> class with a specified error message.
		/// </summary>
		/// <param name="message">The specified error message.</param>
		public SecureConnectionEstablishException(string message) : base(message) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="SecureConnectionEstablishException" /> class 
		/// with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The specified error message.</param>
		/// <param name="inner">The specified inner exception.</param>
		public SecureConnectionEstablishException(string message, Exception inner) : base(message, inner) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="SecureConnectionEstablishException" /> class with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
		protected SecureConnectionEstablishException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
