/*
 * Hands out one process-wide AdmManagedDomainsOps instance through IRemoteObjectProvider, and
 * returns null from InitializeLifetimeService so .NET Remoting gives this provider an unlimited
 * lease instead of disconnecting it after idle time.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Remoting;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal class ManagedDomainsOpsManager : MarshalByRefObjectBase, IRemoteObjectProvider<IAdmManagedDomainsOps>
    {
        private static readonly AdmManagedDomainsOps instance = new();

        public static AdmManagedDomainsOps Instance => instance;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        IAdmManagedDomainsOps IRemoteObjectProvider<IAdmManagedDomainsOps>.GetInstance()
        {
            return Instance;
        }
    }
}
