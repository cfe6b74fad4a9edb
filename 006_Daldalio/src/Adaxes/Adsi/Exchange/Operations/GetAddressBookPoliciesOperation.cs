using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets list of address book policies.
    /// </summary>
    internal class GetAddressBookPoliciesOperation : GetConfigurationObjectOperation<MailboxPolicyBuilder>
    {
        /// <param name="exchangeOrganization">Exchange organization whose mailbox polices will be obtained.</param>
        public GetAddressBookPoliciesOperation(ExchangeOrganization exchangeOrganization)
            : base(exchangeOrganization)
        {
        }

        /// <inheritdoc />
        protected override string Description
        {
            // Organizations without address book policy support return with an empty result and no
            // Exchange call.
            get { return AdsiStrings.GetAddressBookPolicies; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // Skipping here leaves the result list empty rather than raising an error.
            if (!ExchangeOrganization.AreAddressBookPoliciesSupported())
                return;

            base.Execute();
        }
    }
}
