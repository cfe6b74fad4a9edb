using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Adsi = Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	/// <summary>
	/// Wraps an Exchange server object identified by its ADS path.
	/// </summary>
	public interface IAdmExchangeServerWrapper
	{
        string AdsPath { get; }

		/// <summary>
		/// Gets all mailbox storage databases.
		/// </summary>
		/// <returns>List containing mailbox storage databases.</returns>
		ReadOnlyCollection<MailboxDatabase> GetMailboxStorageDatabases();
	}
}
