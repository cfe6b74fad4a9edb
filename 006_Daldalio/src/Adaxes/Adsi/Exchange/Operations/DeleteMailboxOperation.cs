/*
 * Builds a request to delete an on-premises mailbox and, at construction time, resolves the
 * mailbox database that holds it. The constructor first rejects recipients whose mailbox cannot be
 * deleted, then reads the recipient's homeMDB path and looks that path up in the Exchange
 * configuration. The database found this way supplies the organization the operation runs against.
 * Any failure in these steps surfaces as an exception from the constructor, so no instance is
 * created.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Deletes mailbox
    /// </summary>
    internal class DeleteMailboxOperation : TargetObjectExchangeOperation
    {
        /// <summary>
        /// Set once in the constructor from the recipient's homeMDB value; both
        /// ExchangeOrganization and StorageDatabase read from it.
        /// </summary>
        private readonly ExchangeMailboxDatabase storageDatabase;

        /// <exception cref="DirectoryComException">
        /// <para><see cref="Strings.ErrorCreateMailboxNoHomeMdbProperty"/></para>
        /// <para>-or-</para>
        /// <para><see cref="Strings.ErrorCreateMailboxErrorGetHomeMdbTemplate"/></para>
        /// </exception>
        public DeleteMailboxOperation(IAdmObject targetObject)
            : this(targetObject, ExchangeConfigurationCache.Instance.ExchangeConfiguration)
        {
        }

        /// <exception cref="DirectoryComException">
        /// <para><see cref="Strings.ErrorCreateMailboxNoHomeMdbProperty"/></para>
        /// <para>-or-</para>
        /// <para><see cref="Strings.ErrorCreateMailboxErrorGetHomeMdbTemplate"/></para>
        /// </exception>
        public DeleteMailboxOperation(IAdmObject targetObject, ExchangeConfiguration exchangeConfiguration)
            : base(targetObject)
        {
            // Validation runs before any directory read, so a recipient without a mailbox, or one
            // in Exchange Online, fails with that error instead of a homeMDB error.
            ThrowIfCannotDeleteMailbox(PureRecipient);

            string homeMdb;

            try
            {
                // The cast sits inside the try, so a value that is not a string is reported
                // through the generic homeMDB error below, together with read failures.
                homeMdb = (string)((IADs)PureRecipient).Get("homeMDB");
            }
            catch (Exception ex)
            {
                // ADSI code returned when the object has no value for the requested property.
                const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

                COMException comException = ex as COMException;
                // Only this COM code gets the dedicated "no homeMDB" message; every other failure,
                // COM or not, falls through to the template message that embeds the original
                // exception text. Both messages keep the original exception as the inner one.
                if (comException != null && comException.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
                {
                    throw new DirectoryComException(
                        Strings.ErrorCreateMailboxNoHomeMdbProperty, ComHresult.FromWin32(8245), ex);
                }

                throw new DirectoryComException(
                    string.Format(CultureInfo.CurrentCulture, Strings.ErrorCreateMailboxErrorGetHomeMdbTemplate, ex.Message),
                    ComHresult.FromWin32(8245), ex);
            }

            // The homeMDB string is wrapped as an ADS path and looked up in the configuration
            // passed in; the single-argument constructor passes the cached configuration.
            storageDatabase = exchangeConfiguration.Queries.GetDatabase(new AdsPath(adsPath: homeMdb));
        }

        /// <inheritdoc />
        public override ExchangeOrganization ExchangeOrganization
        {
            // Taken from the mailbox database resolved in the constructor, not from the recipient
            // itself.
            get { return storageDatabase.Organization; }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(
                CultureInfo.CurrentCulture, ActionNameTemplates.ExchangeDeleteMailboxPresentCapitalized,
                BuildTargetObjectDisplayName());
        }

        /// <summary>
        /// Database the mail-enabled object's mailbox is on.
        /// </summary>
        public ExchangeMailboxDatabase StorageDatabase
        {
            get { return storageDatabase; }
        }

        /// <exception cref="NotSupportedException"><see cref="AdsiStrings.ErrorOperationNotSupportedExchangeOnline"/></exception>
        /// <exception cref="DirectoryComException"><see cref="Strings.ErrorExchangeRecipientTypeDoesntHaveMailbox"/></exception>
        private static void ThrowIfCannotDeleteMailbox(IAdmObject recipient)
        {
            // The recipient must expose this interface to report its recipient type and location;
            // anything else is treated as having no mailbox.
            IAdmExchangeMailOps2 exchangeRecipient = recipient as IAdmExchangeMailOps2;

            if (exchangeRecipient == null)
            {
                throw new DirectoryComException(
                    Strings.ErrorExchangeRecipientTypeDoesntHaveMailbox, ComHresult.FromWin32(8245), null);
            }

            ADM_EXCHANGERECIPIENTTYPE_ENUM parentRecipientType = exchangeRecipient.RecipientType;

            switch (parentRecipientType)
            {
                case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED:
                case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_SHAREDMAILBOX:
                case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_ROOMMAILBOX:

                    // Mailbox-type recipients hosted in Exchange Online are refused with
                    // NotSupportedException rather than a directory error.
                    if (exchangeRecipient.RecipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE)
                    {
                        throw new NotSupportedException(AdsiStrings.ErrorOperationNotSupportedExchangeOnline);
                    }

                    // An on-premises user, shared or room mailbox is the only case accepted by
                    // this switch.
                    return;
                // Plain users are refused with the same error used for recipients that are not
                // mail objects at all.
                case ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_NONE:
                    throw new DirectoryComException(
                        Strings.ErrorExchangeRecipientTypeDoesntHaveMailbox, ComHresult.FromWin32(8245), null);
            }
        }
    }
}
