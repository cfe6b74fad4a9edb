/*
 * Base for operations on a pending mailbox move. It rejects Exchange Online recipients and, when
 * the pure recipient's msExchMailboxMoveTargetMDBLink holds a DN, resolves that DN to a database
 * through the cached Exchange configuration.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	internal abstract class ProcessMoveMailboxRequestOperation: MailboxOperation
	{
    private readonly ExchangeMailboxDatabase activeRequestTargetDatabase;

    protected ProcessMoveMailboxRequestOperation(IAdmObject targetObject)
      :base(targetObject)
    {
      ThrowIfOrganizationIsExchangeOnline(RecipientInfo.Organization);

      string activeTargetDatabaseDN = AdsiHelper.GetAttributeValue<string>(
                                        this.PureRecipient,
                                        "msExchMailboxMoveTargetMDBLink",
                                        null, false);

      // An empty or missing link leaves ActiveRequestTargetDatabase null, so callers must handle
      // the case where no move is active.
      if (!string.IsNullOrEmpty(activeTargetDatabaseDN))
      {
        activeRequestTargetDatabase = ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries.GetDatabase(
          new DN(activeTargetDatabaseDN)
        );
      }
    }

    public ExchangeMailboxDatabase ActiveRequestTargetDatabase
    {
      get { return this.activeRequestTargetDatabase; }
    }
  }
}
