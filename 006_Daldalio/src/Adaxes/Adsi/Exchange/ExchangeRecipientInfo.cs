/*
 * Carries the Exchange facts resolved for one recipient: its type, Exchange version, organization
 * and linked-mailbox path, all fixed by the constructor.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange;

internal class ExchangeRecipientInfo
{
    public ADM_EXCHANGE_VERSION Version { get; }
    public ExchangeRecipientType RecipientType { get; }
    public ExchangeOrganization Organization { get; }
    public AdsPath LinkedMailboxPath { get; }
    /// <summary>
    /// The only property that can be set after construction, and only through an object
    /// initializer.
    /// </summary>
    public ExchangeRecipientSyncSourceOptions SyncSourceOptions { get; init; }

    public ExchangeRecipientInfo(ExchangeRecipientType recipientType, ADM_EXCHANGE_VERSION version, ExchangeOrganization organization, AdsPath linkedMailboxPath)
    {
        Version = version;
        RecipientType = recipientType;
        Organization = organization;
        LinkedMailboxPath = linkedMailboxPath;
    }
}
