/*
 * Checks whether a property may be changed, with an optional int mask defaulting to null, and
 * applies modifications from a property list.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.ApprovalRequests
{
    public interface IModifyActionToApprove
    {
        bool CanModifyProperty(
            string  name,
            int?    mask = null
        );

        void ModifyAction( IAdmPropertyList modifications );

        void    PingIModifyActionToApprove();
    }
}
