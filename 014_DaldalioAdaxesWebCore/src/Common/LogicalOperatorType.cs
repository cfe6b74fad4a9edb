/*
 * Logical combination operators; Or has the value 0 and And has 1.
 */
namespace Daldalio.Adaxes.Web.Core.Common
{
	public enum LogicalOperatorType
	{
		Or,
		And
	}
}
