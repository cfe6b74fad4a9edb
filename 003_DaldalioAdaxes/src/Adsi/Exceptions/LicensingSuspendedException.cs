using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// The exception raised when directory object wasn't changed since license was suspended.
    /// </summary>
    [Serializable]
    public class LicensingSuspendedException : DirectoryComException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicensingSuspendedException"/> class.
        /// </summary>
        public LicensingSuspendedException()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensingSuspendedException"/> class.
        /// </summary>
        /// <param name="message">The message describing error.</param>
        public LicensingSuspendedException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensingSuspendedException"/> class.
        /// </summary>
        /// <param name="message">The message describing error.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public LicensingSuspendedException(string message, Exception inner)
            : base(GetErrorMessage(message), unchecked((int)0x80004025), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensingSuspendedException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected LicensingSuspendedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Keeps the concrete type so IsLicensingSuspendedException still matches the clone.
        /// </summary>
        public override Exception Clone(Exception innerException)
        {
            return new LicensingSuspendedException(Message, innerException);
        }

        /// <summary>
        /// Matches by HResult rather than type, so any DirectoryComException that carries this code
        /// counts, including a base instance rebuilt by Clone.
        /// </summary>
        public static bool IsLicensingSuspendedException(Exception e)
        {
            return e is DirectoryComException comException && comException.HResult == unchecked((int)0x80004025);
        }

        /// <summary>
        /// Null falls back to the system text for this same code.
        /// </summary>
        private static string GetErrorMessage(string message = null)
        {
            return message ?? ComExceptionBuilder.GetErrorMessage(unchecked((int)0x80004025));
        }
    }
}
