using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes {
    /// <summary>
    /// Thrown when a part of the service cannot be initialized at start-up (a command processor,
    /// a container of the configuration, a cache); the cause, if any, is the inner exception.
    /// Serializable with the protected serialization constructor so the exception can cross
    /// remoting boundaries without losing its message.
    /// </summary>
    [Serializable]
    public class InitializationException : Exception {
        public InitializationException(String message) : base(message) { }
        public InitializationException(String message, Exception innerException) : base(message, innerException) { }
        /// <summary>Takes the message of the exception that stopped the initialization.</summary>
        public InitializationException(Exception innerException) : base(innerException?.Message, innerException) { }
        protected InitializationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
