/*
 * Thrown by DirectoryOperationExecutionStorage.Get when no entry exists for a key. It offers the
 * usual exception constructors, including the protected serialization constructor that
 * [Serializable] relies on for runtime deserialization.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using System;
    using System.Runtime.Serialization;

    using JetBrains.Annotations;

    [Serializable]
    public class OperationExecutionNotFoundException : Exception
    {
        public OperationExecutionNotFoundException() : base()
        {
        }

        public OperationExecutionNotFoundException(string message) : base(message)
        {
        }

        public OperationExecutionNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected OperationExecutionNotFoundException([NotNull] SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
