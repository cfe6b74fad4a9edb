using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// Exception thrown when user's answer to the password recovery question is wrong.
    /// </summary>
    [Serializable]
    public class InvalidSecurityAnswerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidSecurityAnswerException"/> class.
        /// </summary>
        public InvalidSecurityAnswerException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidSecurityAnswerException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message about the exception occurred.</param>
        public InvalidSecurityAnswerException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidSecurityAnswerException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message about the exception occurred.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null if no inner exception is specified.</param>
        public InvalidSecurityAnswerException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidSecurityAnswerException"/> class with serialized data.
        /// </summary>
        /// <param name="info"> The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected InvalidSecurityAnswerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
