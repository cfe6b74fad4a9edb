using System;
using System.Runtime.Serialization;

namespace Daldalio.Spml2Library.Utils
{
    /// <summary>
    /// The base class for exceptions that can be thrown from the framework.
    /// </summary>
    [Serializable]
    public class Spml2Exception : Exception
    {
        /// <inheritdoc />
        public Spml2Exception()
            : base()
        {
        }

        /// <inheritdoc />
        public Spml2Exception(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public Spml2Exception(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <inheritdoc />
        protected Spml2Exception(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
