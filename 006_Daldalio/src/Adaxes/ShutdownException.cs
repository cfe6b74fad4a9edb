/*
 * Exception that signals the service is shutting down. The constructors without a message use the
 * resource text for service shutdown, and the protected one rebuilds instances during
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes {
    [Serializable]
    public class ShutdownException : Exception {
        public ShutdownException() : base(Strings.ErrorServiceShutdown) { }
        public ShutdownException(String message) : base(message) { }
        public ShutdownException(String message, Exception innerException) : base(message, innerException) { }
        public ShutdownException(Exception innerException) : base(Strings.ErrorServiceShutdown, innerException) { }
        protected ShutdownException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
