/*
 * Immutable bundle of four Exchange facts about one recipient: its recipient type, location,
 * Exchange version and mailbox type. All values come from the constructor and are exposed through
 * getters only, so an instance never changes after it is built.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
  public class ExchangeRecipientData
  {
    private readonly ExchangeRecipientType recipientType;
    private readonly ExchangeRecipientLocation recipientLocation;
    private readonly ExchangeVersion exchangeVersion;
    private readonly ExchangeMailboxType mailboxType;

    /// <summary>
    /// Each parameter has its own type, so passing arguments in the wrong order fails to compile
    /// instead of mixing up values.
    /// </summary>
    public ExchangeRecipientData(
      ExchangeRecipientType recipientType,
      ExchangeRecipientLocation recipientLocation,
      ExchangeVersion exchangeVersion,
      ExchangeMailboxType mailboxType)
    {
      this.recipientType = recipientType;
      this.recipientLocation = recipientLocation;
      this.exchangeVersion = exchangeVersion;
      this.mailboxType = mailboxType;
    }

    public ExchangeRecipientType RecipientType
    {
      get { return recipientType; }
    }
    public ExchangeRecipientLocation RecipientLocation
    {
      get { return recipientLocation; }
    }
    public ExchangeVersion ExchangeVersion
    {
      get { return exchangeVersion; }
    }
    public ExchangeMailboxType MailboxType
    {
      get { return mailboxType; }
    }
  }
}
