/*
 * An Exchange storage database exposed as a directory object, convertible to the mailbox database
 * DTO returned by the queries.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    public interface IExchangeStorageDatabase
        : IDirectoryObject
    {
        MailboxDatabaseDto ToDatabaseDto();
    }
}
