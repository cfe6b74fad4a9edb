/*
 * An operation on an object that computes its own execution time, which may be null, and returns a
 * bool from Execute.
 */
using System;

namespace Daldalio.Adaxes.Adsi.PostponedOperations;

public interface IPostponedOperation
{
    DateTime? CalculateExecutionTime(IAdmObject admObject);
    bool Execute(IAdmObject admObject);
}
