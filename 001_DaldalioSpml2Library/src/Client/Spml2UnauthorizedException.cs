/*
 * Signals an SPML authorization failure. It adds no data of its own and forwards every
 * constructor, including the serialization one, to Spml2Exception, so callers can catch it
 * separately.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Client
{
    [Serializable]
    public class Spml2UnauthorizedException : Spml2Exception
    {
        public Spml2UnauthorizedException()
            : base()
        {
        }

        public Spml2UnauthorizedException(string message)
            : base(message)
        {
        }

        public Spml2UnauthorizedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected Spml2UnauthorizedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
