/*
 * Base for operations on an existing mailbox. The constructor rejects recipients that are not
 * mailbox-enabled and, for on-premises organizations, resolves the mailbox database at
 * construction time. For organizations in any other location, MailboxDatabase stays null.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    internal abstract class MailboxOperation : TargetObjectExchangeOperation
    {
        private readonly ExchangeMailboxDatabase mailboxDatabase;

        protected MailboxOperation(IAdmObject targetObject)
            : base(targetObject)
        {
            if (!RecipientInfo.IsMailboxEnabled())
            {
                throw new DirectoryComException(
                    Strings.ErrorExchangeRecipientTypeDoesntHaveMailbox, ComHresult.FromWin32(8245), null);
            }

            // Obtain mailbox database
            if (RecipientInfo.Organization.Location == ExchangeLocation.OnPremise)
            {
                IExchangeRecipient exchangeRecipient = (IExchangeRecipient)PureRecipient;

                mailboxDatabase = exchangeRecipient.GetMailboxDatabase();
                // An on-premises mailbox whose database cannot be resolved is reported with the
                // no-homeMDB error.
                if (mailboxDatabase == null)
                {
                    throw new DirectoryComException(
                        Strings.ErrorCreateMailboxNoHomeMdbProperty, ComHresult.FromWin32(8245));
                }
            }
        }

        public ExchangeMailboxDatabase MailboxDatabase
        {
            get { return mailboxDatabase; }
        }
    }
}
