namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Represents an object that can be used to fetch <see cref="AdmExchangeMailboxUsageInfo"/>
	/// of a source object using the specified <see cref="AdmExchangeStorageQuotas"/>.
	/// </summary>
	internal interface IMailboxUsageInfoFetcher
	{
		/// <summary>
		/// Returns current mailbox usage information of the specified source storage quotas object.
		/// </summary>
		AdmExchangeMailboxUsageInfo GetMailboxUsageInfo(AdmExchangeStorageQuotas mailboxStorageQuotas);
	}
}
