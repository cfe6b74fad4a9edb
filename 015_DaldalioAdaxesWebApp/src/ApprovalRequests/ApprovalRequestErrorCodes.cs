/*
 * Holds string error codes for approval request failures as constants.
 */
namespace Daldalio.Adaxes.Web.App.ApprovalRequests;

public static class ApprovalRequestErrorCodes
{
    public const string AlreadyProcessed = "alreadyProcessed";
}
