using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    /// <summary>
    /// Adds the domains of all registered tenants to <see cref="IAdmM365Container"/>.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IAdmM365Container2 : IAdmM365Container
    {
        /// <summary>
        /// Returns the names of the domains associated with the registered tenants.
        /// </summary>
        string[] GetAllAssociatedDomains();
    }
}
