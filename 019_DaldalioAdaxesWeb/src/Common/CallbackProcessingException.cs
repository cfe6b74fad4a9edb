/*
 * Defines an exception type with only the standard constructors, including the serialization
 * constructor that [Serializable] needs for instances to cross serialization boundaries. It adds
 * no data of its own.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    [Serializable]
    public class CallbackProcessingException : Exception
    {
        public CallbackProcessingException()
        {
        }

        public CallbackProcessingException(string message)
            : base(message)
        {
        }

        public CallbackProcessingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected CallbackProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
