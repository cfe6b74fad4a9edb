/*
 * Abstract base for postponed operations. It implements `IPostponedOperation` explicitly, so
 * callers reach the two members only through the interface, while subclasses override the
 * protected abstract versions. A subclass must also be listed on `PostponeOperationXmlHolder` to
 * be persisted by the queue.
 */
using System;

namespace Daldalio.Adaxes.Adsi.PostponedOperations
{
    /// <summary>
    /// See <see cref="IPostponedOperation"/>.
    /// </summary>
    public abstract class PostponedOperation : IPostponedOperation
    {
        /// <summary>
        /// See <see cref="IPostponedOperation.CalculateExecutionTime"/>.
        /// </summary>
        protected abstract DateTime? CalculateExecutionTime(IAdmObject admObject);

        /// <summary>
        /// See <see cref="IPostponedOperation.Execute"/>.
        /// </summary>
        protected abstract bool Execute(IAdmObject admObject);

        /// <summary>
        /// Each explicit interface member forwards to its protected abstract counterpart.
        /// </summary>
        DateTime? IPostponedOperation.CalculateExecutionTime(IAdmObject admObject)
        {
            return CalculateExecutionTime(admObject);
        }

        bool IPostponedOperation.Execute(IAdmObject admObject)
        {
            return Execute(admObject);
        }
    }
}
