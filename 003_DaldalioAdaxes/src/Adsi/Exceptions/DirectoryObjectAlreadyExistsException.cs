using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// The exception raised when directory object wasn't created since it already exists.
    /// </summary>
    [Serializable]
    public class DirectoryObjectAlreadyExistsException : DirectoryComException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectAlreadyExistsException"/> class.
        /// </summary>
        public DirectoryObjectAlreadyExistsException()
            : this(DirectoryErrors.ObjectAlreadyExist)

        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectAlreadyExistsException"/> class.
        /// </summary>
        /// <param name="message">The message describing error.</param>
        public DirectoryObjectAlreadyExistsException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectAlreadyExistsException"/> class.
        /// </summary>
        /// <param name="message">The message describing error.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        public DirectoryObjectAlreadyExistsException(string message, Exception inner)
            : base(message, ComHresult.FromWin32(5010), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectAlreadyExistsException"/> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected DirectoryObjectAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
