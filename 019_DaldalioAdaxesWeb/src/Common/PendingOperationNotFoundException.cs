using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common
{
	/// <summary>
	/// Exception that is thrown when no pending operation with specified identifier was found.
	/// </summary>
	[Serializable]
	public class PendingOperationNotFoundException : Exception
	{
		/// <summary>
		/// Creates a new instance of the PendingOperationNotFoundException class.
		/// </summary>
		public PendingOperationNotFoundException()
			: this(CommonStrings.ErrorNoPendingOperationFound)
		{
		}

		/// <summary>
		/// Creates a new instance of the PendingOperationNotFoundException class with a specified error message.
		/// </summary>
		/// <param name="message">Exception message.</param>
		public PendingOperationNotFoundException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new instance of the PendingOperationNotFoundException class with a specified error message
		/// and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">Exception message.</param>
		/// <param name="innerException">Exception that caused this exception.</param>
		public PendingOperationNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new instance of the PendingOperationNotFoundException class by deserializing
		/// the previously serialized exception state.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected PendingOperationNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
