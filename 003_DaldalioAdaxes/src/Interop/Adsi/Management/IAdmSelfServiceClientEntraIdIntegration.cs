namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides access settings for Microsoft Entra ID / Intune integration.
	/// </summary>
	[ComVisible(true),
		InterfaceType(ComInterfaceType.InterfaceIsDual),
		Guid("3F8A1D2B-4C6E-4F9A-9BD2-1E3C5A7F0B12")]
	public interface IAdmSelfServiceClientEntraIdIntegration : IAdmTop
	{
		/// <summary>
		/// Gets a <see cref="bool"/> value indicating whether the Microsoft Entra ID / Intune
		/// integration is enabled.
		/// </summary>
		bool EntraIdEnabled { get; set; }

		/// <summary>
		/// Gets the collection of <see cref="IAdmEntraIdIntegrationDomainSettings"/> settings for
		/// each domain that is configured for Microsoft Entra ID / Intune integration.
		/// </summary>
		IAdmEntraIdIntegrationDomainSettings[] EntraIdDomains { get; set; }

		/// <summary>
		/// Retrieves <see cref="IAdmEntraIdDomainPolicy"/> policies of type "Windows 10 and later compliance policy" for specified domain name.
		/// Call <see cref="IAdmSelfServiceClientEntraIdIntegration.SyncAllDomains"/> or
		/// <see cref="IAdmSelfServiceClientEntraIdIntegration.Sync"/> in case you policies are missing for particular domain.
		/// </summary>
		/// <param name="domainName">Name of the Adaxes SSC domain.</param>
		/// <returns><see cref="IAdmEntraIdDomainPolicy"/> policies of type "Windows 10 and later compliance policy" for specified domain name.</returns>
		IAdmEntraIdDomainPolicy[] GetWinDevicePolicies(string domainName);

		/// <summary>
		/// Retrieves a single <see cref="IAdmEntraIdDomainPolicy"/> of type "Windows 10 and later compliance policy" for specified domain and policy id.
		/// Call <see cref="IAdmSelfServiceClientEntraIdIntegration.SyncAllDomains"/> or
		/// <see cref="IAdmSelfServiceClientEntraIdIntegration.Sync"/> in case you policies are missing for particular domain.
		/// </summary>
		/// <param name="domainName">Name of the Adaxes SSC domain.</param>
		/// <param name="policyId">Id of the Adaxes SSC domain policy.</param>
		/// <returns>A single <see cref="IAdmEntraIdDomainPolicy"/> of type "Windows 10 and later compliance policy" for specified domain and policy id. If the policy is not found it returns null. </returns>
		IAdmEntraIdDomainPolicy GetWinDevicePolicy(string domainName, string policyId);

		/// <summary>
		/// Gets <see cref="IAdmEntraIdDomainPolicy"/> policies of type "macOs compliance policy" for specified domain name.
		/// Call <see cref="IAdmSelfServiceClientEntraIdIntegration.SyncAllDomains"/> or
		/// <see cref="IAdmSelfServiceClientEntraIdIntegration.Sync"/> in case you policies are missing for particular domain.
		/// </summary>
		/// <param name="domainName">Name of the Adaxes SSC domain.</param>
		/// <returns><see cref="IAdmEntraIdDomainPolicy"/> policies of type "macOs compliance policy" for specified domain name.</returns>
		IAdmEntraIdDomainPolicy[] GetMacOsDevicePolicies(string domainName);

		/// <summary>
		/// Retrieves a single <see cref="IAdmEntraIdDomainPolicy"/> of type "macOS compliance policy" for specified domain and policy id.
		/// Call <see cref="IAdmSelfServiceClientEntraIdIntegration.SyncAllDomains"/> or
		/// <see cref="IAdmSelfServiceClientEntraIdIntegration.Sync"/> in case you policies are missing for particular domain.
		/// </summary>
		/// <param name="domainName">Name of the Adaxes SSC domain.</param>
		/// <param name="policyId">Id of the Adaxes SSC domain policy.</param>
		/// <returns>A single <see cref="IAdmEntraIdDomainPolicy"/> of type "macOS compliance policy" for specified domain and policy id. If the policy is not found it returns null. </returns>
		IAdmEntraIdDomainPolicy GetMacOsDevicePolicy(string domainName, string policyId);

		/// <summary>
		/// Gets results of last synchronizations that happened for all domains.
		/// </summary>
		/// <returns>Results of last synchronizations that happened for all domains.</returns>
		IAdmSelfServiceClientEntraIdSyncResult[] GetLastSyncResultsForAllDomains();

		/// <summary>
		/// Gets results of last synchronizations that happened in <see cref="IAdmSelfServiceClientEntraIdIntegration.SyncAllDomains"/> or
		/// <see cref="IAdmSelfServiceClientEntraIdIntegration.Sync"/> or for specified domain name.
		/// </summary>
		/// <param name="domainName">Name of the Adaxes SSC domain.</param>
		/// <returns>Results of last synchronizations that happened for specified domain name/</returns>
		IAdmSelfServiceClientEntraIdSyncResult[] GetLastSyncResults(string domainName);

		/// <summary>
		/// Synchronizes policies for all domains.
		/// </summary>
		void SyncAllDomains();

		/// <summary>
		/// Syncronizes policies for specified domain
		/// </summary>
		/// <param name="domainName">Name of the Adaxes SSC domain.</param>
		void Sync(string domainName);
	}
}
