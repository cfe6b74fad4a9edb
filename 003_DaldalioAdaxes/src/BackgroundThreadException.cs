using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// The exception is raised by background worker thread
    /// </summary>
    [Serializable]
    public class BackgroundThreadException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the BackgroundThreadException class.
        /// </summary>
        public BackgroundThreadException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the BackgroundThreadException class with a specified error message.
        /// </summary>
        /// <param name="message">Message.</param>
        public BackgroundThreadException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the BackgroundThreadException class with a specified error message and a reference to 
        /// the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception.</param>
        public BackgroundThreadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }


        /// <summary>
        /// Initializes a new instance of the BackgroundThreadException class with serialized data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        protected BackgroundThreadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
