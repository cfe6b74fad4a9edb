namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System;
	using System.Runtime.InteropServices;

	using Daldalio.Adaxes.Adsi.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Exchange;

	/// <summary>
	/// Provides access to Exchange-related queries.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("272F9126-C1E3-4388-91A0-3C7947C038CE")]
	public interface IAdmExchangeQueries
	{
		/// <summary>
		/// Gets the next mailbox storage database for the target object and considering the found
		/// set of allowed databases.
		/// </summary>
		/// <param name="selectionTypeArg">
		/// Indicates what logic to use for selecting next storage database (global, local, adjacent, etc.)
		/// </param>
		/// <param name="allowedMailboxStorageDatabasesArg">
		/// An encoded array of paths to (IAdmExchangeStorageDatabase) storage databases. Each path may
		/// contain '*' characters as wildcards.
		/// </param>
		/// <param name="targetObjArg">The target object.</param>
		/// <returns>The next storage database.</returns>
		IAdmExchangeStorageDatabase GetNextMailboxStorageDatabase(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionTypeArg,
			object allowedMailboxStorageDatabasesArg, IAdmTop targetObjArg);

		/// <summary>
		/// Notifies that the specified storage database was used for the specified target object.
		/// </summary>
		/// <param name="selectionTypeArg">Type of selection of the mailbox storage database.</param>
		/// <param name="allowedMailboxStorageDatabasesArg">An encoded array of paths to (IAdmExchangeStorageDatabase) storage databases.
		/// Each path may contain '*' characters as wildcards.</param>
		/// <param name="targetObjArg">The target object.</param>
		/// <param name="storageDatabaseArg">The used mailbox storage database.</param>
		void NotifyMailBoxStorageDataBaseIsUsed(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionTypeArg,
			object allowedMailboxStorageDatabasesArg, IAdmTop targetObjArg,
			IAdmExchangeStorageDatabase storageDatabaseArg);

		/// <summary>
		/// Retrieves Exchange UM Dial Plans by criteria.
		/// </summary>
		/// <param name="recipientPathsArg">Array of recipient paths to be targeted.</param>
		/// <returns>Exchange UM Dial Plans.</returns>
		IAdmObjectReference[] GetExchangeUMDialPlans(string[] recipientPathsArg);

		/// <summary>
		/// Gets the Exchange expansion servers in the domain that contains the specified group.
		/// </summary>
		/// <param name="groupPathsArg">
		/// The distribution group paths. [Out]
		/// </param>
		IAdmObjectReference[] GetExpansionServers(string[] groupPathsArg);
		/// <summary>
		/// Gets the managed folder mailbox policies in the domains that contains the specified users.
		/// </summary>
		/// <param name="recipientPathsArg">
		/// The paths of user accounts. [Out]
		/// </param>
		IAdmObjectReference[] GetManagedFolderMailboxPolicies(string[] recipientPathsArg);

		/// <summary>
		/// Gets the sharing policies in the domains that contains the specified users.
		/// </summary>
		/// <param name="recipientPathsArg">The paths of user accounts. [Out] </param>
		IAdmObjectReference[] GetSharingPolicies(string[] recipientPathsArg);

		/// <summary>
		/// Gets the OWA mailbox policies in the domains that contains the specified users.
		/// </summary>
		/// <param name="recipientPathsArg">
		/// The paths of user accounts. [Out]
		/// </param>
		IAdmObjectReference[] GetOwaMailboxPolicies(string[] recipientPathsArg);

		/// <summary>
		/// Gets the mobile devices mailbox policies in the domains that contains the specified users.
		/// </summary>
		/// <param name="recipientPathsArg">
		/// The paths of user accounts. [Out]
		/// </param>
		IAdmObjectReference[] GetMobileDevicesMailboxPolicies(string[] recipientPathsArg);

		/// <summary>
		/// Gets the Exchange UM mailbox policy in the domains that contains the specified users.
		/// </summary>
		/// <param name="recipientPathsArg">
		/// The paths of user accounts. [Out]
		/// </param>
		IAdmObjectReference[] GetUMMailboxPolicy(string[] recipientPathsArg, bool filterPoliciesByDialPlanArg);

		/// <summary>
		/// Gets the role assignment policies in the domains that contains the specified users.
		/// </summary>
		/// <param name="recipientPathsArg">
		/// The paths of user accounts. [Out]
		/// </param>
		IAdmObjectReference[] GetRoleAssignmentPolicies(string[] recipientPathsArg);

		/// <summary>
		/// Gets the address book policies in the domains that contains the specified users.
		/// </summary>
		/// <param name="recipientPathsArg">
		/// The paths of user accounts. [Out]
		/// </param>
		IAdmObjectReference[] GetAddressBookPolicies(string[] recipientPathsArg);

		/// <summary>
		/// Gets the retention policies in the domains that contains the specified users.
		/// </summary>
		/// <param name="recipientPathsArg">
		/// The paths of user accounts. [Out]
		/// </param>
		IAdmObjectReference[] GetRetentionPolicies(string[] recipientPathsArg);

		/// <summary>
		/// Gets the Exchange server versions of the domains that contains the specified recipients.
		/// </summary>
		/// <param name="recipientPathsArg">
		/// The paths of recipient paths. [Out]
		/// </param>
		ADM_EXCHANGE_VERSION[] GetExchangeServerVersions(string[] recipientPathsArg, bool returnRecipientVersionsOnlyArg);

		/// <summary>
		/// Gets the related domains for master account.
		/// </summary>
		/// <param name="masterAccountDomainArg">
		/// The master account domain. [Out]
		/// </param>
		string[] GetRelatedDomainsForMasterAccount(string masterAccountDomainArg);

		/// <summary>
		/// Gets an Exchange configuration object by its identifier.
		/// </summary>
		/// <param name="id">Configuration object identifier.</param>
		/// <param name="objType">Type of the configuration object.</param>
		/// <returns>Reference to the configuration object.</returns>
		IAdmObjectReference GetConfigurationObject(String id, ExchangeConfigurationObjectReferenceType objType);
	}
}
