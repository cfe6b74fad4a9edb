using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// Represents Adaxes service JSON exception.
    /// </summary>
    [Serializable]
    public class ServiceJsonException : Exception
    {
       /// <summary>
        /// Initializes a new instance of the <see cref="ServiceJsonException"/> class.
        /// </summary>
        public ServiceJsonException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceJsonException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message about the exception occurred.</param>
        public ServiceJsonException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceJsonException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message about the exception occurred.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null if no inner exception is specified.</param>
        public ServiceJsonException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceJsonException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected ServiceJsonException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
