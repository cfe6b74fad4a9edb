namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Gives access to the accounts that Adaxes does not manage (they are not counted by the
	/// license). Accounts are identified by their SIDs in string form.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("FFBF2228-2099-448F-9B2F-33352AFA6398")]
	public interface IAdmUnmanagedAccountsInfo
	{
		bool IsUnmanagedAccount(string accountSidArg);

		/// <summary>
		/// Gets the unmanaged accounts: the key of each pair is the account SID, the value holds the
		/// properties asked for.
		/// </summary>
		IAdmKeyValuePair[] GetUnmanagedAccounts(string[] propertiesToFetchArg);

		/// <summary>
		/// Replaces the list of unmanaged accounts.
		/// </summary>
		void SetUnmanagedAccounts(string[] unmanagedAccountSidsArg);

		/// <summary>
		/// Pings this object to make sure the RPC proxy is connected
		/// </summary>
		/// <remarks>Not to use directly</remarks>
		void PingIAdmUnmanagedAccountsInfo();
	}
}
