namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	/// <summary>
	/// Provides current computer account
	/// </summary>
	public interface IComputerAccountProvider
	{
		/// <summary>
		/// Gets the current computer account
		/// </summary>
		ComputerAccountInfo GetCurrentComputerAccount();
	}
}
