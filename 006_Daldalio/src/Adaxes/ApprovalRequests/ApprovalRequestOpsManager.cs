/*
 * Hands out one shared ApprovalRequestOps instance through both the interface method and the
 * static GetInstance. InitializeLifetimeService returns null, which in .NET Remoting gives the
 * manager an unlimited lifetime.
 */
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.ApprovalRequests
{
    public class ApprovalRequestOpsManager: Daldalio.Remoting.MarshalByRefObjectBase, IRemoteObjectProvider<IApprovalRequestOps>
    {
        /// <summary>
        /// Created once with the type and returned by every GetInstance call.
        /// </summary>
        private static readonly IApprovalRequestOps instance = new ApprovalRequestOps();

        public override object InitializeLifetimeService()
        {
            return null;
        }

        IApprovalRequestOps IRemoteObjectProvider<IApprovalRequestOps>.GetInstance()
        {
            return GetInstance();
        }

        public static IApprovalRequestOps GetInstance()
        {
            return instance;
        }
    }
}
