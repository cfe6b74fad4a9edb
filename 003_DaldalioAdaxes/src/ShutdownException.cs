using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// The exception is raised if service is shutting down while thread attempted to go beyond a point, denoted by calling ExceptionHelper.ThrowIfStopping().
    /// </summary>
    [Serializable]
    public class ShutdownException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the ShutdownException class 
        /// with a message 'Error: Server is shutting down.'
        /// </summary>
        public ShutdownException()
            : base(Strings.ErrorServiceShutdown)
        { }

        /// <summary>
        /// Initializes a new instance of the ShutdownException class with a specified error message.
        /// </summary>
        /// <param name="message">Message.</param>
        public ShutdownException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the ShutdownException class with a specified error message and a reference to 
        /// the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception.</param>
        public ShutdownException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the ShutdownException class 
        /// with a message 'Error: Server is shutting down.' and a reference to 
        /// the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="innerException">Inner exception.</param>
        public ShutdownException(Exception innerException)
            : base(Strings.ErrorServiceShutdown, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the ShutdownException class with serialized data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context</param>
        protected ShutdownException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
