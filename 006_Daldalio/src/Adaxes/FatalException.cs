using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes {
    /// <summary>
    /// An error the service cannot go on after: the service logs an unhandled exception of the
    /// process as this exception, with a message describing the original one.
    /// </summary>
    [Serializable]
    public class FatalException : Exception {
        public FatalException(String message) : base(message) { }
        protected FatalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
