namespace Daldalio.Adaxes.Web.Core.Utils
{
	/// <summary>
	/// Provides access to methods that return information about the machine and domain
	/// that hosts the Adaxes Web Server.
	/// </summary>
	public interface IEnvironmentUtils
	{
		/// <summary>
		/// Gets NetBIOS name of the local computer.
		/// </summary>
		/// <returns></returns>
		string GetCurrentComputerHost();

		/// <summary>
		/// Gets the domain name in DNS format to which the local computer belongs.
		/// </summary>
		/// <returns></returns>
		string GetCurrentComputerDomain();

		/// <summary>
		/// Gets the name of the Active Directory site to which the computer belongs.
		/// </summary>
		/// <returns></returns>
		string GetCurrentComputerSite();
	}
}
