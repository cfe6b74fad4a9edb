/*
 * Query contract that maps a batch of recipient keys to Exchange storage database objects.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    public interface IExchangeMailboxDatabaseQueries
    {
        IExchangeStorageDatabase[] GetMailboxDatabases(DirectoryObjectKey[] recipients);
    }
}
