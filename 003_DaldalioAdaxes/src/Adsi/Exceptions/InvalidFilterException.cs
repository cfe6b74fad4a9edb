using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// The exception raised when a specified filter is not correct.
    /// </summary>
    [Serializable]
    public class InvalidFilterException : DirectoryComException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidFilterException"/> class.
        /// </summary>
        public InvalidFilterException()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidFilterException"/> class.
        /// </summary>
        /// <param name="message">The message about exception raised by server. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        public InvalidFilterException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidFilterException"/> class.
        /// </summary>
        /// <param name="message">The message describing error. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public InvalidFilterException(string message, Exception inner)
            : base(GetErrorMessage(message), ComHresult.FromWin32(8254), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidFilterException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected InvalidFilterException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The clone carries the resolved message, so no default lookup happens again.
        /// </summary>
        public override Exception Clone(Exception innerException)
        {
            return new InvalidFilterException(Message, innerException);
        }

        /// <summary>
        /// Null falls back to the system text for the filter error code that the constructor also
        /// uses.
        /// </summary>
        private static string GetErrorMessage(string message = null)
        {
            return message ?? ComExceptionBuilder.GetErrorMessage(ComHresult.FromWin32(8254));
        }
    }
}
