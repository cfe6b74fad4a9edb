/*
 * Queues a postponed operation for an object, with a nullable notAfter time.
 */
#nullable enable
using System;

namespace Daldalio.Adaxes.Adsi.PostponedOperations;

internal interface IPostponedOperationQueue
{
    void Enqueue(IPostponedOperation operation, IAdmObject admObject, DateTime? notAfter);
}
