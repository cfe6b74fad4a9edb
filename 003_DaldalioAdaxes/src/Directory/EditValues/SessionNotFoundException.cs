/*
 * Thrown when an edit session cannot be found. The parameterless constructor takes its message
 * from a resource string.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using System.Runtime.Serialization;
    using Adsi.Resources;

    [Serializable]
    public class SessionNotFoundException : Exception
    {
        public SessionNotFoundException()
            : this(Strings.ErrorSessionNotFound)
        {
        }

        public SessionNotFoundException(string? message)
            : base(message)
        {
        }

        public SessionNotFoundException(string? message, Exception? innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores the exception from serialized data, as required for this [Serializable] type.
        /// </summary>
        protected SessionNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
