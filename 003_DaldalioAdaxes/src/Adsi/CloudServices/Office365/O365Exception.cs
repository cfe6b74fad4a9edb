using System;
using System.Runtime.Serialization;


namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	/// <summary>
	/// The exception that is thrown when a fatal error occurs during Office 365 license assignment operation and
	/// other Office 365 subsystem[s] are ready to accept more requests.
	/// </summary>
	[Serializable]
	public class O365Exception : Exception
	{
		/// <summary>
		/// Creates instance of this class.
		/// </summary>
		public O365Exception()
			: base()
		{
		}


		/// <summary>
		/// Creates instance of this class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public O365Exception(string message)
			: base(message)
		{
		}


		/// <summary>
		/// Creates instance of this class with a specified error message and
		/// a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the
		/// `innerException` parameter is not a null reference, the current exception is raised in a catch block
		/// that handles the inner exception.
		/// </param>
		public O365Exception(string message, Exception innerException)
			: base(message, innerException)
		{
		}


		/// <summary>
		/// Looks up values from specified serialization data and initializes an instance of this class with those values.
		/// </summary>
		/// <param name="info">
		/// The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.
		/// </param>
		/// <param name="context">
		/// The <see cref="StreamingContext" /> that contains contextual information about the source or destination.
		/// </param>
		protected O365Exception(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
