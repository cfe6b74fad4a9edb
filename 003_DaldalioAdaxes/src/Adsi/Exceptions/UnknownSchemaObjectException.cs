/*
 * An exception for an unknown schema object, raised with a fixed numeric error code. Every
 * constructor chains to the message-and-inner constructor, and Clone keeps the message while
 * swapping the inner exception. The type is marked obsolete in favour of
 * DirectorySchemaItemNotFoundException.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    [Serializable]
    [Obsolete("Use DirectorySchemaItemNotFoundException instead")]
    public class UnknownSchemaObjectException : DirectoryComException
    {
        public UnknownSchemaObjectException()
            : this(null)
        {
        }

        public UnknownSchemaObjectException(string message)
            : this(message, null)
        {
        }

        public UnknownSchemaObjectException(string message, Exception inner)
            : base(message, -2147463164, inner)
        {
        }

        protected UnknownSchemaObjectException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Only the message and the new inner exception are carried over. The error code comes from
        /// the constructor again.
        /// </summary>
        public override Exception Clone(Exception innerException)
        {
            return new UnknownSchemaObjectException(Message, innerException);
        }
    }
}
