/*
 * Defines result and message kinds, numbered implicitly from 0, so Success and Error are the
 * defaults.
 */
namespace Daldalio.Adaxes.Web.Common.Core
{
    public enum OperationResultType
    {
        Success,
        Error,
        Pending
    }

    public enum OperationResultMessageType
    {
        Error,
        Warning,
        Information,
        TriggeredOperation,
        ApprovalRequired
    }
}
