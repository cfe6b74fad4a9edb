/*
 * Exposes, read-only, the operation reason attached to an action.
 */
using Daldalio.Adaxes;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    public interface IActionWithReason
    {
        OperationReasonInfo OperationReason { get; }
    }
}
