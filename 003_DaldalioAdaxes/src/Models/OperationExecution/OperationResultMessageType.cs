/*
 * Operation result message kinds, from Error at 0 to ApprovalRequired at 4.
 */
namespace Daldalio.Adaxes.Models.OperationExecution
{
	public enum OperationResultMessageType // ADM_OPERATIONRESULTMESSAGETYPE_ENUM
	{
		Error = 0,
		Warning,
		Information,
		TriggeredOperation,
		ApprovalRequired,
	}
}
