using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// The exception raised when a specified object was not found.
    /// </summary>
    [Serializable]
    public class DirectoryObjectNotFoundException : DirectoryComException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectNotFoundException"/> class.
        /// </summary>
        public DirectoryObjectNotFoundException()
            : this(GetErrorMessage())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message about exception raised by server. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        public DirectoryObjectNotFoundException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message describing error. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public DirectoryObjectNotFoundException(string message, Exception inner)
            : base(GetErrorMessage(message), ComHresult.FromWin32(8240), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectNotFoundException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected DirectoryObjectNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Exposes the fallback text so callers can compare or show it without creating an
        /// exception.
        /// </summary>
        public static string DefaultMessage
        {
            get
            {
                return GetErrorMessage();
            }
        }

        /// <summary>
        /// A null message falls back to the system text for the same code that the constructor
        /// passes on, so the message and HResult always agree.
        /// </summary>
        private static string GetErrorMessage(string message = null)
        {
            return message ?? ComExceptionBuilder.GetErrorMessage(ComHresult.FromWin32(8240));
        }

        /// <summary>
        /// The message passed here is already resolved, so the clone never falls back to the
        /// default text.
        /// </summary>
        public override Exception Clone(Exception innerException)
        {
            return new DirectoryObjectNotFoundException(Message, innerException);
        }
    }
}
