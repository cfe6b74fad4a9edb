using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets list of exchange role assignment policies.
    /// </summary>
    internal class GetRoleAssignmentPoliciesOperation : GetConfigurationObjectOperation<MailboxPolicyBuilder>
    {
        /// <param name="exchangeOrganization">Exchange organization whose mailbox polices will be obtained.</param>
        public GetRoleAssignmentPoliciesOperation(ExchangeOrganization exchangeOrganization)
            : base(exchangeOrganization)
        {
        }

        /// <inheritdoc />
        protected override string Description
        {
            get { return Adaxes.Resources.AdsiStrings.GetExchangeRoleAssignmentPolicies; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // Organizations without role assignment policy support return with an empty result.
            if (!ExchangeOrganization.AreRoleAssignmentPoliciesSupported())
                return;

            base.Execute();
        }
    }
}
