using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets list of unified messaging mailbox policies.
    /// </summary>
    internal class GetUMMailboxPoliciesOperation : GetConfigurationObjectOperation<UMMailboxPolicyBuilder>
    {
        /// <param name="exchangeOrganization">Exchange organization whose UM mailbox polices will be obtained.</param>
        public GetUMMailboxPoliciesOperation(ExchangeOrganization exchangeOrganization)
            : base(exchangeOrganization)
        {
        }

        /// <inheritdoc />
        protected override string Description
        {
            get { return Adaxes.Resources.AdsiStrings.GetUMMailboxPolicies; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // Same UM check as for dial plans; the policy list stays empty without it.
            if (!ExchangeOrganization.IsUnifiedMessagingSupported())
                return;

            base.Execute();
        }
    }
}
