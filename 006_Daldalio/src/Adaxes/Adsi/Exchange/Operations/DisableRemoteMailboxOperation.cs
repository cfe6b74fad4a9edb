/*
 * Represents disabling the remote mailbox of an on-premises directory object, optionally together
 * with its archive. The constructor refuses Azure AD objects, refreshes the object's ADS path and
 * keeps the archive flag. GetRecipientInfo gives the base class an organization taken only from
 * the on-premises side.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Disables remote mailbox.
    /// </summary>
    internal class DisableRemoteMailboxOperation : TargetObjectExchangeOperation
    {
        private readonly bool archive;

        /// <param name="targetObject">TargetObject to disable mailbox.</param>
        /// <param name="archive">Value indicating whether to disable mailbox archive.</param>
        public DisableRemoteMailboxOperation(IAdmObject targetObject, bool archive)
            : base(targetObject, GetRecipientInfo)
        {
            // Azure AD objects are refused before the ADS path is refreshed, so no path update
            // happens for them.
            if (targetObject.DirectoryType == DirectoryType.AzureAD)
                throw new UnwillingToPerformException(DirectoryStrings.OperationNotSupportedAzureAD);
            targetObject.UpdateAdsPath();

            this.archive = archive;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(
                System.Globalization.CultureInfo.CurrentCulture, AdsiStrings.DisableRemoteMailboxOpName,
                BuildTargetObjectDisplayName());
        }

        /// <summary>
        /// Value indicating whether to disable mailbox archive.
        /// </summary>
        public bool Archive
        {
            get { return archive; }
        }

        /// <summary>
        /// Throws the no-organization error when the recipient has no on-premises organization; the
        /// cast throws InvalidCastException if the target is not an IExchangeRecipient.
        /// </summary>
        private static ExchangeRecipientInfo GetRecipientInfo(IAdmObject targetObject)
        {
            ExchangeOrganization organization = ((IExchangeRecipient)targetObject).GetOrganization(ExchangeLocation.OnPremise);
            if (organization == null)
                throw CreateExchangeNotAvailableInDomain(targetObject);

            // Only the organization carries information here: the recipient type is None, the
            // version is unset and there is no linked mailbox path.
            return new ExchangeRecipientInfo(
                ExchangeRecipientType.None, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_NOT_SET, organization, linkedMailboxPath: null);
        }
    }
}
