using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets list of sharing policies.
    /// </summary>
    internal class GetSharingPoliciesOperation : GetConfigurationObjectOperation<SharingPolicyBuilder>
    {
        /// <param name="exchangeOrganization">Exchange organization whose sharing polices will be obtained.</param>
        public GetSharingPoliciesOperation(ExchangeOrganization exchangeOrganization)
            : base(exchangeOrganization)
        {
        }

        /// <inheritdoc />
        protected override string Description
        {
            get { return Adaxes.Resources.AdsiStrings.GetSharingPolicies; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // Without sharing policy support nothing is queried and the result stays empty.
            if (!ExchangeOrganization.AreSharingPoliciesSupported())
                return;

            base.Execute();
        }
    }
}
