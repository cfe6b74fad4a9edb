/*
 * Gives an approval request's encryption data through a single getter.
 */
#nullable enable
namespace Daldalio.Adaxes.ApprovalRequests;

internal interface IApprovalRequestEncryptionDataHolder
{
    ApprovalRequestEncryptionData GetEncryptionData();
}
