using System;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging
{
    /// <summary>
    /// The exception is thrown when external database is unavailable.
    /// </summary>
    [Serializable]
    public class DatabaseNotFoundException : System.Runtime.InteropServices.COMException
    {
        /// <summary>
        /// Initializes a new instance of the DatabaseNotFoundException class to an unspecified error.
        /// </summary>
        public DatabaseNotFoundException() { }

        /// <summary>
        /// Initializes a new instance of the DatabaseNotFoundException class to the specified message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public DatabaseNotFoundException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the DatabaseNotFoundException class to the specified message and underlying exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The underlying exception.</param>
        public DatabaseNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
            // Only this constructor sets the HRESULT; the others keep the base class default.
            this.HResult = ComHresult.FromWin32(8240);
        }

        /// <summary>
        /// Initializes an instance of the DatabaseNotFoundException class with the provided serialized data.
        /// </summary>
        /// <param name="info">Contains serialized properties.</param>
        /// <param name="context">Contains context for serialization.</param>
        protected DatabaseNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
