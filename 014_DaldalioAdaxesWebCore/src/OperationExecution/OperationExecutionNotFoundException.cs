/*
 * Signals that no stored operation execution matches a requested id; the storage's Get throws it
 * using the parameterless constructor.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
    public class OperationExecutionNotFoundException : Exception
    {
        public OperationExecutionNotFoundException()
        {
        }

        public OperationExecutionNotFoundException(string message) : base(message)
        {
        }

        public OperationExecutionNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
