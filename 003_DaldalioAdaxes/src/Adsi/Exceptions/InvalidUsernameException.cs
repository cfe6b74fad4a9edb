using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// The exception raised when a specified user was not found in the domain.
    /// </summary>
    [Serializable]
    public class InvalidUsernameException : DirectoryComException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidUsernameException"/> class.
        /// </summary>
        public InvalidUsernameException()
            : base(null, unchecked((int)0x80005002))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidUsernameException"/> class.
        /// </summary>
        /// <param name="message">The message about exception raised by server. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        public InvalidUsernameException(string message)
            : base(message, unchecked((int)0x80005002))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidUsernameException"/> class.
        /// </summary>
        /// <param name="message">The message describing error. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public InvalidUsernameException(string message, Exception inner)
            : base(message, unchecked((int)0x80005002), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidUsernameException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected InvalidUsernameException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
