/*
 * An exception for an operation the directory refuses to perform. It carries a fixed Win32-derived
 * error code from ComHresult.FromWin32. Every constructor chains to the message-and-inner
 * constructor, and Clone keeps the message while attaching a new inner exception.
 */
using System;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    [Serializable]
    public class UnwillingToPerformException : DirectoryComException
    {
        public UnwillingToPerformException()
            : this(null)
        {
        }

        public UnwillingToPerformException(string message)
            : this(message, null)
        {
        }

        public UnwillingToPerformException(string message, Exception inner)
            : base(message, ComHresult.FromWin32(8245), inner)
        {
        }

        protected UnwillingToPerformException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override Exception Clone(Exception innerException)
        {
            return new UnwillingToPerformException(Message, innerException);
        }
    }
}
