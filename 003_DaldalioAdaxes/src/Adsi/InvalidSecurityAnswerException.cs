using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The exception that is thrown when an answer to a security question
    /// is invalid.
    /// </summary>
    [Serializable]
    public class InvalidSecurityAnswerException : Exception
    {
        /// <summary>
        /// Initializes an instance of the exception.
        /// </summary>
        public InvalidSecurityAnswerException() { }

        /// <summary>
        /// Initializes an instance of the exception with a message.
        /// </summary>
        public InvalidSecurityAnswerException(string message)
            : base(message) { }

        /// <summary>
        /// Initializes an instance of the exception with a message and
        /// inner exception.
        /// </summary>
        public InvalidSecurityAnswerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes an instance of the exception with serialized data.
        /// </summary>
        protected InvalidSecurityAnswerException(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
