namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	using Daldalio.Adaxes.Web.Core.AccessControl;

	/// <summary>
	/// Type must expose a method that determines whether an interaction 
	/// with Adaxes Configurator is allowed.
	/// </summary>
	public interface IConfiguratorAvailabilityChecker : IWebUIConfigurationAvailabilityChecker
	{
		/// <summary>
		/// Determines whether an interaction with Adaxes Configurator is allowed.
		/// </summary>
		/// <param name="operationExecutor">
		/// The operation executor that is used to access an Active Directory.
		/// </param>
		/// <returns>
		/// <b>true</b> if the logged-in user is allowed to interact with Adaxes Configurator,
		/// otherwise - <b>false</b>.
		/// </returns>
		bool EnsureUserAllowedToSignIn(IPrincipalContextOperationExecutor operationExecutor);
	}
}
