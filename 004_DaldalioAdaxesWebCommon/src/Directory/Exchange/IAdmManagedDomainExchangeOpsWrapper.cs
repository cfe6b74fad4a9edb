using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Exchange operations for one managed domain: finding servers and administrative groups that
    /// can be used for recipient operations.
    /// </summary>
    public interface IAdmManagedDomainExchangeOpsWrapper
    {
        /// <summary>
		/// Finds available Exchange servers.
		/// </summary>
		/// <returns>Exchange servers.</returns>
		ExchangeServer[] FindAvailableExchangeServers();

		/// <summary>
		/// Gets available administrative groups to perform operations with recipients.
		/// </summary>
		/// <returns>Administrative groups.</returns>
		ExchangeAdminGroup[] GetAvailableAdministrativeGroups();
    }
}
