using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Core;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Queries for Exchange configuration objects. Each method takes the keys of the objects the
    /// operation targets, so results can be limited to what applies to them.
    /// </summary>
    public interface IAdmExchangeQueriesWrapper
    {
        Task<ExchangeConfigurationObject[]> GetExpansionServers(DirectoryObjectKey[] objectKeys);

        Task<ExchangeConfigurationObject[]> GetExchangeUMDialPlans(DirectoryObjectKey[] objectKeys);

        Task<ExchangeConfigurationObject[]> GetManagedFolderMailboxPolicies(DirectoryObjectKey[] objectKeys);

        Task<ExchangeConfigurationObject[]> GetSharingPolicies(DirectoryObjectKey[] objectKeys);

        Task<ExchangeConfigurationObject[]> GetRoleAssignmentPolicies(DirectoryObjectKey[] objectKeys);

        Task<ExchangeConfigurationObject[]> GetRetentionPolicies(DirectoryObjectKey[] objectKeys);

        Task<ExchangeConfigurationObject[]> GetAddressBookPolicies(DirectoryObjectKey[] objectKeys);

        Task<ExchangeConfigurationObject[]> GetOwaMailboxPolicies(DirectoryObjectKey[] objectKeys);

        Task<ExchangeConfigurationObject[]> GetMobileDevicesMailboxPolicies(DirectoryObjectKey[] objectKeys);

        Task<ExchangeConfigurationObject[]> GetActiveSyncMailboxPolicies(DirectoryObjectKey[] objectKeys);

        /// <summary>
        /// When filterPoliciesByDialPlan is set, policies are limited by UM dial plan.
        /// </summary>
        Task<ExchangeConfigurationObject[]> GetUMMailboxPolicies(DirectoryObjectKey[] objectKeys,
                                                                 bool filterPoliciesByDialPlan);

        /// <summary>
        /// Returns a set, so each version appears once. The flag limits the result to recipients'
        /// versions.
        /// </summary>
        Task<HashSet<ADM_EXCHANGE_VERSION>> GetExchangeServerVersions(DirectoryObjectKey[] objectKeys,
                                                                      bool returnRecipientVersionsOnly);


        #region Mailbox storage database selection
		/// <summary>
		/// Gets next mailbox storage database, according to selection type and already used storage databases for the recipient.
		/// </summary>
		/// <param name="selectionType">Selection type.</param>
		/// <param name="admTop">Object that represent recipient, for which the mailbox database should be returned. This property is necessary for the case if a user has different mail enable settings for different domains.</param>
		/// <returns>Next mailbox storage database.</returns>
		Task<MailboxDatabase> GetNextMailboxStorageDatabase(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionType
														, Guid[] allowedMailboxStorageDatabases
														, IAdmTopWrapper admTop);

		/// <summary>
		/// Notifies mail-enable process that storage database is used for object.
		/// </summary>
		void NotifyMailBoxStorageDataBaseIsUsed(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionType
										, Guid[] allowedMailboxStorageDatabases
										, IAdmTopWrapper targetObject
										, IAdmTopWrapper storageDatabase);
		#endregion
    }
}
