using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The exception that is thrown when an attempt is made to execute an Adaxes
    /// operation or manipulate Adaxes configuration before intitialization of
    /// Adaxes Server.
    /// </summary>
    [System.Serializable]
    public class NotReadyException : DirectoryComException
    {
        /// <summary>
        /// Initializes an instance of the exception.
        /// </summary>
        public NotReadyException()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes an instance of the exception with a message.
        /// </summary>
        public NotReadyException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes an instance of the exception with a message and inner exception.
        /// </summary>
        public NotReadyException(string message, System.Exception inner)
            : base(message, ComHresult.FromWin32(Win32Error.ERROR_NOT_READY), inner)
        {
        }

        /// <summary>
        /// Initializes an instance of the exception with serialized data.
        /// </summary>
        protected NotReadyException(
            System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
