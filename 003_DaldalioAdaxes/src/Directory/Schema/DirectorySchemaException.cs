/*
 * Base exception type for schema errors, with the usual four constructors; the protected one
 * restores the message and inner exception from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Directory.Schema
{
    [Serializable]
    public class DirectorySchemaException : Exception
    {
        #region Constructors

        public DirectorySchemaException()
        {
        }

        public DirectorySchemaException(string message)
            : base(message)
        {
        }

        public DirectorySchemaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DirectorySchemaException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion Constructors
    }
}
