/*
 * Business unit that filters a collection of DNs by membership and tells whether it can hold
 * objects in a domain.
 */
#nullable enable
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;

namespace Daldalio.Adaxes.BusinessUnits;

public interface IBusinessUnit : IAdmBusinessUnit
{
    ICollection<string> FilterByMembership(ICollection<string> dns);
    bool CanHaveObjectsInDomain(string domainName);
}
