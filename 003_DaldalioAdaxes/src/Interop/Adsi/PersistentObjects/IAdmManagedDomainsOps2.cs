using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// Adds the query of the registered domains with options. Callers ping first: a service that
    /// only implements the older interface fails the ping, and they fall back to it.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmManagedDomainsOps2 : IAdmManagedDomainsOps
    {
        IAdmManagedDomainInfo[] GetRegisteredDomains(GetDomainInfoOptions optionsArg);

        void PingIAdmManagedDomainsOps2();
    }
}
