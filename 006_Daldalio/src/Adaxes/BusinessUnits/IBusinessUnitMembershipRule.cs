/*
 * One membership rule with the same DN filter and domain check as IBusinessUnit, plus a
 * cancellable step that adds its members to a member list builder under given options.
 */
#nullable enable
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;

namespace Daldalio.Adaxes.BusinessUnits;

public interface IBusinessUnitMembershipRule : IAdmBusinessUnitMembershipRule
{
    ICollection<string> FilterByMembership(ICollection<string> dns);
    bool CanHaveObjectsInDomain(string domainName);
    void IncludeMembers(IAdmBusinessUnitMemberListBuilder builder, BusinessUnitIncludeMembersOptions options, CancellationToken cancellationToken);
}
