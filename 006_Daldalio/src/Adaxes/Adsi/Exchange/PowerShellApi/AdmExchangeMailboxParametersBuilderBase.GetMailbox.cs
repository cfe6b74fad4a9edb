/*
 * Reads a recipient's mailbox settings for the builder and keeps its mailbox database. The
 * constructor loads the database only for on-premises organizations, so mailboxDatabase stays null
 * elsewhere, and the other parts of this class check for null before using it.
 * GetMailboxPropertySet lets a subclass adjust the command, runs it for the recipient and returns
 * its result.
 */
using System.Net.Mail;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
  internal abstract partial class AdmExchangeMailboxParametersBuilderBase : AdmExchangeMailParametersBuilder
  {
    protected AdmExchangeMailboxParametersBuilderBase(GetMailParametersOperation operation, IMailParametersExchangeApiAdapter apiAdapter)
      : base(operation, apiAdapter)
    {
      if (Operation.ExchangeOrganization.Location == ExchangeLocation.OnPremise)
      {
        // Get current mailbox database to extract database parameters

        this.mailboxDatabase = ExchangeMailboxDatabase.GetMailboxDatabase(Operation.PureRecipient, Operation.ExchangeOrganization);
      }
    }

    protected ExchangeMailboxDatabase MailboxDatabase
    {
      get
      {
        return this.mailboxDatabase;
      }
    }

    protected MailboxPropertySet GetMailboxPropertySet()
    {
      var mailboxCommand = new GetMailboxParametersCommand();
      // This subclass hook runs before execution, so any parameters it adds reach the query.
      InitGetMailboxCommand(mailboxCommand);

      ApiAdapter.ExecuteIdentityPSCommand(mailboxCommand, Operation.PureRecipient);

      return (MailboxPropertySet)mailboxCommand.ResultPropertySet;
    }

    protected virtual void InitGetMailboxCommand(GetMailboxParametersCommand cmd)
    {
    }

    private readonly ExchangeMailboxDatabase mailboxDatabase;
  }
}
