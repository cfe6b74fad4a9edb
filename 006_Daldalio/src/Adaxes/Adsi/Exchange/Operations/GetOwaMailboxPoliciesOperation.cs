using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets list of OWA mailbox policies.
    /// </summary>
    internal class GetOwaMailboxPoliciesOperation : GetConfigurationObjectOperation<MailboxPolicyBuilder>
    {
        /// <param name="exchangeOrganization">Exchange organization whose mailbox polices will be obtained.</param>
        public GetOwaMailboxPoliciesOperation(ExchangeOrganization exchangeOrganization)
            : base(exchangeOrganization)
        {
        }

        /// <inheritdoc />
        protected override string Description
        {
            get { return Adaxes.Resources.AdsiStrings.GetOwaPolicies; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // Organizations without OWA policy support return at once with an empty result.
            if (!ExchangeOrganization.AreOwaMailboxPoliciesSupported())
                return;

            base.Execute();
        }
    }
}
