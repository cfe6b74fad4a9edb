using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets list of retention policies.
    /// </summary>
    internal class GetRetentionPoliciesOperation : GetConfigurationObjectOperation<RetentionPolicyBuilder>
    {
        /// <param name="exchangeOrganization">Exchange organization whose retention polices will be obtained.</param>
        public GetRetentionPoliciesOperation(ExchangeOrganization exchangeOrganization)
            : base(exchangeOrganization)
        {
        }

        /// <inheritdoc />
        protected override string Description
        {
            get { return Adaxes.Resources.AdsiStrings.GetRetentionPolicies; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // Without retention policy support the list stays empty and no interface is called.
            if (!ExchangeOrganization.AreRetentionPoliciesSupported())
                return;

            base.Execute();
        }
    }
}
