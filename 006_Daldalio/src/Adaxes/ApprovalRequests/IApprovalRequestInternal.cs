/*
 * Internal approval request type joining four public interface versions and adding an operation
 * description that may be null.
 */
#nullable enable
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.ApprovalRequests;

internal interface IApprovalRequestInternal : IAdmApprovalRequest4, IAdmApprovalRequest3, IAdmApprovalRequest2, IAdmApprovalRequest
{
    string? BuildDescriptionOfOperationToApprove(bool formatForXml);
}
