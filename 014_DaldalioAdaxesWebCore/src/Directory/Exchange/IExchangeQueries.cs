/*
 * Read-side Exchange queries: configuration objects and UM mailbox policies for given object keys,
 * and Exchange versions for recipients. It also picks the next mailbox storage database from an
 * allowed set, and a separate call reports the database that was used.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    public interface IExchangeQueries
    {
        /// <summary>
        /// Unlike GetConfigurationObjects, this UM policy query takes a flag that filters the
        /// policies by dial plan.
        /// </summary>
        ExchangeConfigurationObjectDto[] GetUMMailboxPolicies(DirectoryObjectKey[] objectKeys, bool filterPoliciesByDialPlan);
        ExchangeConfigurationObjectDto[] GetConfigurationObjects(ExchangeConfigurationObjectType objType, DirectoryObjectKey[] objectKeys);
        UmMailboxPolicyDto GetUMMailboxPolicy(string id);

        /// <summary>
        /// Retrieves Exchange versions for the specified recipent keys.
        /// </summary>
        /// <param name="returnRecipientVersionsOnly">If <c>true</c> returns only versions of recipent objects</param>
        Task<ExchangeVersion[]> GetExchangeServerVersions(DirectoryObjectKey[] objectKeys, bool returnRecipientVersionsOnly);

        /// <summary>
        /// Takes the same selection type and allowed GUID list as
        /// NotifyMailBoxStorageDataBaseIsUsed, which reports the database actually used for a
        /// target object.
        /// </summary>
        Task<MailboxDatabaseDto> GetNextMailboxStorageDatabase(
            MailboxDatabaseSelectionType selectionType, Guid[] allowedMailboxStorageDatabases, IDirectoryObject admTop);

        void NotifyMailBoxStorageDataBaseIsUsed(MailboxDatabaseSelectionType selectionType,
            Guid[] allowedMailboxStorageDatabases, IDirectoryObject targetObject, IDirectoryObject storageDatabase);
    }
}
