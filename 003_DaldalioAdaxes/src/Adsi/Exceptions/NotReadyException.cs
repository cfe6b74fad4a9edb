using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// The exception raised when server is not ready.
    /// </summary>
    [Serializable]
    public class NotReadyException : DirectoryComException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotReadyException"/> class.
        /// </summary>
        public NotReadyException()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotReadyException"/> class.
        /// </summary>
        /// <param name="message">The message about exception raised by server. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        public NotReadyException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotReadyException"/> class.
        /// </summary>
        /// <param name="message">The message describing error.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public NotReadyException(string message, Exception inner)
            : base(message, ComHresult.FromWin32(21), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotReadyException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected NotReadyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The message is already set, so the clone keeps the same text together with code 21.
        /// </summary>
        public override Exception Clone(Exception innerException)
        {
            return new NotReadyException(Message, innerException);
        }
    }
}
