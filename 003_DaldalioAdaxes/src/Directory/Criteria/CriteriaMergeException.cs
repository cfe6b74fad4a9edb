using System.Runtime.Serialization;
using System;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// The exception thrown when criteria can't be merged.
    /// </summary>
    [Serializable]
    public class CriteriaMergeException : Exception
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CriteriaMergeException()
        {
        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public CriteriaMergeException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructor with message and inner exception.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner exception instance.</param>
        public CriteriaMergeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected CriteriaMergeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
