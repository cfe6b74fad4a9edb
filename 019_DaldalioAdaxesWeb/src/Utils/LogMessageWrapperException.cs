/*
 * Declares a serializable exception type with the usual four constructors, each passing its
 * arguments straight to Exception. The protected constructor rebuilds an instance from serialized
 * data.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Web.Utils
{
    [Serializable]
    public class LogMessageWrapperException : Exception
    {
        #region ctors
        public LogMessageWrapperException()
        {
        }

        public LogMessageWrapperException(string message)
            : base(message)
        {
        }

        public LogMessageWrapperException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        #endregion

        #region protected methods
        protected LogMessageWrapperException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
