/*
 * Exchange operations on a directory object addressed by AdsPath: recipient ID and info lookups,
 * cache refresh, mailbox and archive database queries, organization lookup by location, remote and
 * linked mailbox checks, and message sending. Each member takes a
 * DirectoryConnectorOperationContext as its last argument.
 */
#nullable enable
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorExchangeOperations
{
    string GetExchangeOnlineRecipientId(AdsPath objectPath, DirectoryConnectorOperationContext context);
    ExchangeRecipientInfo GetRecipientInfo(AdsPath objectPath, GetExchangeRecipientInfoOptions options, DirectoryConnectorOperationContext context);
    void UpdateRecipientInfoCache(AdsPath objectPath, DirectoryConnectorOperationContext context);
    ExchangeMailboxDatabase GetMailboxDatabase(AdsPath objectPath, DirectoryConnectorOperationContext context);
    ExchangeMailboxDatabase GetArchiveMailboxDatabase(AdsPath objectPath, DirectoryConnectorOperationContext context);
    ExchangeOrganization GetRecipientOrganization(AdsPath objectPath, ExchangeLocation location, DirectoryConnectorOperationContext context);
    bool HasRemoteMailbox(AdsPath objectPath, DirectoryConnectorOperationContext context);
    /// <summary>
    /// propertiesToLoad is string?[]?, so both the array and its entries may be null.
    /// </summary>
    AdmSearchResult FindLinkedMailbox(AdsPath objectPath, string?[]? propertiesToLoad, DirectoryConnectorOperationContext context);
    /// <summary>
    /// Sends an ExchangeRecipientMessage to the object at objectPath and returns nothing, so
    /// failure can only surface as an exception.
    /// </summary>
    void SendMessage(AdsPath objectPath, ExchangeRecipientMessage message, DirectoryConnectorOperationContext context);
}
