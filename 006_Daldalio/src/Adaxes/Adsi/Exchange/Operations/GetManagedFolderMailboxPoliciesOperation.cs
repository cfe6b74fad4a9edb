/*
 * Lists an organization's managed folder mailbox policies through the shared API loop, but only
 * where the organization supports them and is not in Exchange Online.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets list of managed folder mailbox policies.
    /// </summary>
    internal class GetManagedFolderMailboxPoliciesOperation : GetConfigurationObjectOperation<MailboxPolicyBuilder>
    {
        /// <param name="exchangeOrganization">Exchange organization whose mailbox polices will be obtained.</param>
        public GetManagedFolderMailboxPoliciesOperation(ExchangeOrganization exchangeOrganization)
            : base(exchangeOrganization)
        {
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // After either early return no API is called, and ResultObjects stays the empty list
            // created by the base class.
            if (!ExchangeOrganization.AreManagedFolderMailboxPoliciesSupported())
                return;

            if (ExchangeOrganization.Location == ExchangeLocation.ExchangeOnline)
                return;

            base.Execute();
        }

        /// <inheritdoc />
        protected override string Description
        {
            get { return Adaxes.Resources.AdsiStrings.GetManagedFolderMailboxPolicies; }
        }
    }
}
