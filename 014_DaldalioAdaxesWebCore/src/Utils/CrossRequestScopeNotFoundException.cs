using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Core.Utils
{
    /// <summary>
    /// The exception that is thrown when a cross-request scope with required ID cannot be found.
    /// </summary>
    [Serializable]
    public class CrossRequestScopeNotFoundException : Exception
    {
        /// <summary>
        /// The standard constructor set plus the serialization constructor let the exception be
        /// serialized and rethrown across boundaries.
        /// </summary>
        public CrossRequestScopeNotFoundException()
        {
        }

        public CrossRequestScopeNotFoundException(string message) : base(message)
        {
        }

        public CrossRequestScopeNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected CrossRequestScopeNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
