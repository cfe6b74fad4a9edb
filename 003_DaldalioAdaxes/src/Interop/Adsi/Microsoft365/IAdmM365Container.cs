/*
 * Container of registered Microsoft 365 tenants, exposed to COM as a dual interface on top of
 * IAdmTop and IADs. It builds registration inputs itself: CreateRegistrationParams makes the
 * parameter object, and CreateCredential makes a credential of the kind chosen from
 * ADM_M365TENANT_CREDTYPE_ENUM. Both objects are meant to be handed to RegisterTenant, which also
 * takes a checkOnlyArg flag and returns the tenant interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    /// <summary>
    /// The IAdmM365Container interface provides access to Microsoft 365 tenants registered in Adaxes.
    /// </summary>
    [Guid("613E4070-A2C4-454E-85DB-4BD008B92E42"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IAdmM365Container : Interop.Adsi.IAdmTop, Interop.Adsi.IADs
    {
        bool HasTenants();
        bool HasTenantsWithExchange();
        void EnsureCanRegisterTenant();
        IAdmM365Tenant RegisterTenant(IAdmM365TenantRegistrationParams registrationParamsArg, bool checkOnlyArg);
        IAdmM365TenantRegistrationParams CreateRegistrationParams();
        IAdmM365TenantCredential CreateCredential(ADM_M365TENANT_CREDTYPE_ENUM credentialTypeArg);
        IAdmM365SkuInfo[] GetRegisteredSkus(bool enabledOnlyArg);
        IAdmM365Service[] GetRegisteredServices(bool enabledOnlyArg);
        IAdmM365License[] GetAllRegisteredLicenses(bool enabledOnlyArg);
    }
}
