/*
 * Enumerable set of approver trustees that tests whether a user, given with parent groups, is an
 * approver.
 */
using System.Collections;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.ApprovalRequests;

internal interface IApproverTrustees : IAdmApproverTrustees, IEnumerable
{
    bool IsApprover(AdmObjectWithParentGroups user);
}
