using System;
using System.Runtime.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Transport
{
    /// <summary>
    /// Thrown if there are any problems with transport layer.
    /// </summary>
    [Serializable]
    public class TransportSpml2Exception : Spml2Library.Utils.Spml2Exception
    {
        /// <inheritdoc />
        public TransportSpml2Exception()
            : base()
        {
        }

        /// <inheritdoc />
        public TransportSpml2Exception(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public TransportSpml2Exception(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <inheritdoc />
        protected TransportSpml2Exception(
            SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
