/*
 * Covers tenant registration and the catalog of registered SKUs, services and licenses, each
 * filtered by enabledOnlyArg. The Ensure methods return nothing, so any failure they report
 * reaches a caller as an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    [ComVisible(true)]
    [Guid("E97CF007-AA30-58FF-8748-C7DFEE809CE4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Container
    {
        bool HasTenants();

        bool HasTenantsWithExchange();

        void EnsureCanRegisterTenant();

        void EnsurePowerShellModuleInstalled();

        /// <summary>
        /// Takes the user name and password as plain strings.
        /// </summary>
        IAdmO365Tenant RegisterTenant(string usernameArg, string passwordArg);

        IAdmO365SkuInfo[] GetRegisteredSkus(bool enabledOnlyArg);

        IAdmO365Service[] GetRegisteredServices(bool enabledOnlyArg);

        IAdmO365License[] GetAllRegisteredLicenses(bool enabledOnlyArg);
    }
}
