/*
 * Captures an Exchange server's display name and its mailbox databases at construction. The
 * constructor reads the storage groups first. A server with none has its databases read directly
 * and paired with no group. Otherwise each group's databases are collected and paired with that
 * group, in group order and then database order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    public class ExchangeServer
    {
        private string fullDisplayName;
        private ReadOnlyCollection<ExchangeStorageDatabase> mailboxStorageDatabases;


        public ExchangeServer(IAdmExchangeServer server)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            this.fullDisplayName = ExchangeServer.BuildServerFullDisplayName(server);

            IAdmObjects storageGroups = server.GetStorageGroups();
            int storageGroupCount = storageGroups.Count;

            List<ExchangeStorageDatabase> exchangeStorageDatabases = new List<ExchangeStorageDatabase>();

            if (storageGroupCount == 0)
            {
                IAdmObjects mailboxStorages = server.GetMailboxStorageDatabases();
                AddMailboxStorages(mailboxStorages, null, exchangeStorageDatabases);
            }
            else
            {
                for (int i = 0; i < storageGroupCount; i++)
                {
                    // Each entry is cast to the storage group interface; an entry of another type
                    // throws InvalidCastException and aborts construction.
                    IAdmExchangeStorageGroup storageGroup = (IAdmExchangeStorageGroup) storageGroups.GetObject(i);
                    IAdmObjects mailboxStorages = storageGroup.GetMailboxStorageDatabases();

                    AddMailboxStorages(mailboxStorages, storageGroup, exchangeStorageDatabases);
                }
            }

            this.mailboxStorageDatabases = exchangeStorageDatabases.AsReadOnly();
        }

        public string FullDisplayName
        {
            get { return this.fullDisplayName; }
        }

        public ReadOnlyCollection<ExchangeStorageDatabase> MailboxStorageDatabases
        {
            get { return this.mailboxStorageDatabases; }
        }

        /// <summary>
        /// Falls back in order: the server's full display name, then the name extracted from its
        /// ADsPath, then the localized not-available text. A failure in either of the first two
        /// steps is swallowed so the next one is tried.
        /// </summary>
        private static string BuildServerFullDisplayName(IAdmExchangeServer server)
        {
            try
            {
                return server.BuildFullDisplayName();
            }
            catch (Exception)
            {
            }

            try
            {
                return AdsiHelper.ExtractObjectName(server.ADsPath);
            }
            catch (Exception)
            {
            }

            return Strings.NA;
        }

        /// <summary>
        /// Appends to the caller's list in index order; group is null when the databases come
        /// straight from the server.
        /// </summary>
        private static void AddMailboxStorages(IAdmObjects mailboxStorages, IAdmExchangeStorageGroup group,
            List<ExchangeStorageDatabase> exchangeStorageDatabases)
        {
            // count is read once before the loop, so the collection's Count is queried only a
            // single time.
            for (int count = mailboxStorages.Count, j = 0; j < count; j++)
            {
                IAdmExchangeStorageDatabase storageDatabase =
                    (IAdmExchangeStorageDatabase) mailboxStorages.GetObject(j);

                ExchangeStorageDatabase exchangeStorageDatabase = new ExchangeStorageDatabase(storageDatabase, group);

                exchangeStorageDatabases.Add(exchangeStorageDatabase);
            }
        }
    }
}
