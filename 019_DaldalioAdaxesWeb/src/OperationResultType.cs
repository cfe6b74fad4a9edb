/*
 * Outcome categories for an operation: successful, erroneous, pending or warning.
 */
namespace Daldalio.Adaxes.Web
{
	public enum OperationResultType
	{
		Successful,
		Erroneous,
		Pending,
		Warning
	}
}
