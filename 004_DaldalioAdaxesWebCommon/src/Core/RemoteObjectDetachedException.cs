using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace Daldalio.Adaxes.Web.Common.Core
{
    /// <summary>
    /// An exception thrown when an attempt is made to use a remote object
    /// without a connection to a Server service
    /// </summary>
    [Serializable]
    public class RemoteObjectDetachedException : InvalidOperationException
    {
        /// <summary>
        /// Derives from InvalidOperationException so existing handlers for that type also catch it.
        /// </summary>
        public RemoteObjectDetachedException()
        {
        }

        public RemoteObjectDetachedException(string message) : base(message)
        {
        }

        public RemoteObjectDetachedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The serialization constructor lets the exception keep its data when it crosses remoting
        /// boundaries.
        /// </summary>
        protected RemoteObjectDetachedException([NotNull] SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
