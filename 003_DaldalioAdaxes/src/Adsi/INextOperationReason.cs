/*
 * Accepts an operation reason through a single setter, with no getter.
 */
using Daldalio.Adaxes;

namespace Daldalio.Adaxes.Adsi
{
    public interface INextOperationReason
    {
        void SetReason(OperationReasonInfo value);
    }
}
