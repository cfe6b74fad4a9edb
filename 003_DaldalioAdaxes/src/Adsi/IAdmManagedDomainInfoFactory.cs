/*
 * Supplies managed domain information as a collection of IAdmManagedDomainInfo objects.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
    public interface IAdmManagedDomainInfoFactory
    {
        ICollection<IAdmManagedDomainInfo> ManagedDomainsInfo { get; }
    }
}
