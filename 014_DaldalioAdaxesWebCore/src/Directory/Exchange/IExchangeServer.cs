/*
 * An Exchange server exposed as a directory object that lists its mailbox databases and converts
 * itself to a server DTO.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    public interface IExchangeServer
        : IDirectoryObject
    {
        Daldalio.Adaxes.Web.Core.Directory.Exchange.IExchangeStorageDatabase[] GetMailboxDatabases();

        ExchangeServerDto ToServerDto();
    }
}
