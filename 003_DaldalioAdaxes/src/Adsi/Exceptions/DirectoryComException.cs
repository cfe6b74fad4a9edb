using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// Represents commonly occurred directory exception.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable", Justification = "Use Performance suggestion")]
    public class DirectoryComException : COMException, ICloneableException
    {
        /// <summary>
        /// Initializes a new instance of the class with default values.
        /// </summary>
        public DirectoryComException()
            : this(string.Empty, unchecked((int)0x80004005)) // E_FAIL Generic failure.
        {
        }

        /// <summary>
        /// Initializes a new instance of the class with a specified error message as the message
        /// and default value for error code.
        /// </summary>
        /// <param name="message">The message about exception raised by server. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        public DirectoryComException(string message)
            : this(message, unchecked((int)0x80004005)) // E_FAIL Generic failure.
        {
        }

        /// <summary>
        /// Initializes a new instance of the class with a specific error message and
        /// error code.
        /// </summary>
        /// <param name="message">The message about exception raised by server.</param>
        /// <param name="errorCode">The error code of exception raised by server.</param>
        public DirectoryComException(string message, int errorCode)
            : this(message, errorCode, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        /// <param name="inner">The exception that is the cause of the current exception or a <c>null</c> if no cause exists.</param>
        public DirectoryComException(string message, Exception inner)
            : this(message, unchecked((int)0x80004005), inner) // E_FAIL Generic failure.
        {
        }

        /// <summary>
        /// Initializes a new instance of the class with a specified error message,
        /// error code and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message about exception raised by server. <see langword="null" /> can be passed
        /// cause then according error message for error code will be displayed.</param>
        /// <param name="errorCode">The error code of exception raised by server.</param>
        /// <param name="innerException">The exception that is the cause of the current exception or a <c>null</c> if no cause exists.</param>
        public DirectoryComException(string message, int errorCode, Exception innerException)
            : base(message ?? ComExceptionBuilder.GetErrorMessage(errorCode), innerException)
        {
            // Set after the base call so the HResult is exactly the given error code, whatever the
            // base COM exception assigned from the message alone.
            HResult = errorCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryComException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected DirectoryComException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Rebuilds the exception with the same message and code but a new inner exception;
        /// subclasses override this so the clone keeps their concrete type and extra state.
        /// </summary>
        public virtual Exception Clone(Exception innerException)
        {
            return new DirectoryComException(Message, ErrorCode, innerException);
        }
    }
}
