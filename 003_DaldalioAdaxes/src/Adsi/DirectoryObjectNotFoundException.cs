using System;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The exception that is thrown when an attempt is made to find/read an object
    /// that doesn't exist.
    /// </summary>
    [Serializable]
    public class DirectoryObjectNotFoundException : DirectoryComException
    {
        /// <summary>
        /// Initializes an instance of the exception.
        /// </summary>
        public DirectoryObjectNotFoundException()
            : this(GetErrorMessage())
        {
        }

        /// <summary>
        /// Initializes an instance of the exception with a message.
        /// </summary>
        public DirectoryObjectNotFoundException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes an instance of the exception with a message and inner exception.
        /// </summary>
        public DirectoryObjectNotFoundException(string message, Exception inner)
            : base(GetErrorMessage(message), ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT), inner)
        {
        }

        /// <summary>
        /// Initializes an instance of the exception with serialized data.
        /// </summary>
        protected DirectoryObjectNotFoundException(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// A message that is null, and only null, is replaced by the system text for the
        /// no-such-object code; an empty message is kept.
        /// </summary>
        private static string GetErrorMessage(string message = null)
        {
            if (message != null) {
                return message;
            } else {
                return ComExceptionBuilder.GetErrorMessage(ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT));
            }
        }
    }
}
