/*
 * Supplies account information for the computer this code runs on.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface IComputerAccountProvider
	{
		ComputerAccountInfo GetCurrentComputerAccount();
	}
}
