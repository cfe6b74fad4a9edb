using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// Exception thrown when the SDK fail to establish a secure connection with a service which supports
    /// SSL encryption.
    /// </summary>
    [Serializable]
    public class SecureConnectionEstablishException : ServiceUnavailableException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecureConnectionEstablishException"/> class.
        /// </summary>
        public SecureConnectionEstablishException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureConnectionEstablishException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message about the exception that occurred.</param>
        public SecureConnectionEstablishException(String message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureConnectionEstablishException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message about the exception occurred.</param>
        /// <param name="inner">The exception that is the cause of the current exception, or a null if no inner exception is specified.</param>
        public SecureConnectionEstablishException(String message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureConnectionEstablishException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected SecureConnectionEstablishException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Keeps the concrete type so callers that catch this type can still tell a secure
        /// connection failure apart from other unavailable-service failures.
        /// </summary>
        public override Exception Clone(Exception innerException)
        {
            return new SecureConnectionEstablishException(Message, innerException);
        }
    }
}
