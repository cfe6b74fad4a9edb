/*
 * Exception raised by Impersonator when logon, profile loading or impersonation itself fails, as
 * opposed to a failure inside the callback; it adds no members beyond the standard Exception
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Utils
{
    [Serializable]
    public class ImpersonationException : Exception
    {
        public ImpersonationException()
            : base()
        {
        }

        public ImpersonationException(string message)
            : base(message)
        {
        }

        public ImpersonationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ImpersonationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
