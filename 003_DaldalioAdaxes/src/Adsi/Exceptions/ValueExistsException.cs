/*
 * An exception for a value that already exists. It carries a fixed Win32-derived error code from
 * ComHresult.FromWin32. Every constructor chains to the message-and-inner constructor, and Clone
 * keeps the message while attaching a new inner exception.
 */
using System;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    [Serializable]
    public class ValueExistsException : DirectoryComException
    {
        public ValueExistsException()
            : this(null)
        {
        }

        public ValueExistsException(string message)
            : this(message, null)
        {
        }

        public ValueExistsException(string message, Exception inner)
            : base(message, ComHresult.FromWin32(8205), inner)
        {
        }

        protected ValueExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The new instance takes its error code from the constructor, not from this instance.
        /// </summary>
        public override Exception Clone(Exception innerException)
        {
            return new ValueExistsException(Message, innerException);
        }
    }
}
