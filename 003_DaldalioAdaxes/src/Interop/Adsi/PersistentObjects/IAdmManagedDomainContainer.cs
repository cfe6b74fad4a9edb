using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    /// <summary>
    /// The container of the domains the service manages.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmManagedDomainContainer
    {
        /// <summary>
        /// Throws when the service cannot connect to the domain.
        /// </summary>
        void EnsureCanConnectToDomain(string domainNameArg);

        string GetAzureInitialDomainName(string tenantIdArg, string applicationIdArg, string secretArg, AzureNationalCloud nationCloudArg);
    }
}
