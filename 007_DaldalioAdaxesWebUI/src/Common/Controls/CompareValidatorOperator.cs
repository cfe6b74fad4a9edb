/*
 * Lists the comparison operators a compare validator can apply between two values.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public enum CompareValidatorOperator
	{
		Equal,
		Less,
		LessOrEqual,
		Greater,
		GreaterOrEqual
	}
}
