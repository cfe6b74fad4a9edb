/*
 * Exposes one registered tenant: its associated scope items, a reload of its data, and a
 * credential setter with a checkOnlyArg flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Pipelined, COM-visible wrapper around AdmO365Tenant.
    /// </summary>
    [ComVisible(true)]
    [Guid("EB0866D7-5A87-5D6D-9D6B-E675FE747BEF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Tenant
    {
        IAdmCollection AssociatedScopeItems { get; }

        void ReloadData();

        /// <summary>
        /// Takes the user name and password as plain strings, like
        /// IAdmO365Container.RegisterTenant.
        /// </summary>
        void SetCredentials(string usernameArg, string passwordArg, bool checkOnlyArg);
    }
}
