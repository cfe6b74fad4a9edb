/*
 * Extends managed domain info with the domain's status and whether any M365 tenants are associated
 * with it.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;

namespace Daldalio.Adaxes.Adsi
{
    public interface IManagedDomainInfo : IAdmManagedDomainInfo
    {
        ManagedDomainStatus DomainStatus { get; }
        bool HasAssociatedM365Tenants { get; }
    }
}
