using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// Queries about the domains the service manages.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmManagedDomainsOps
    {
        /// <summary>
        /// The highest USN of the managed domain configuration the service knows of.
        /// </summary>
        long GetLastKnownUsnChanged();

        /// <summary>
        /// Domain names paired with their display names.
        /// </summary>
        IAdmKeyValuePair[] GetDomainDisplayNames();

        IAdmManagedDomainInfo[] GetRegisteredDomains();
    }
}
