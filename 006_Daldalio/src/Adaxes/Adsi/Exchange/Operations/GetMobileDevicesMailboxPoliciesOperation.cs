using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets list of mobile device mailbox policies.
    /// </summary>
    internal class GetMobileDevicesMailboxPoliciesOperation : GetConfigurationObjectOperation<MobileDevicesMailboxPolicyBuilder>
    {
        /// <param name="exchangeOrganization">Exchange organization whose mailbox polices will be obtained.</param>
        public GetMobileDevicesMailboxPoliciesOperation(ExchangeOrganization exchangeOrganization)
            : base(exchangeOrganization)
        {
        }

        /// <inheritdoc />
        protected override string Description
        {
            get { return Adaxes.Resources.AdsiStrings.GetActiveSyncMailboxPolicies; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // Without mobile device policy support the result stays empty and no interface is
            // tried.
            if (!ExchangeOrganization.AreMobileDevicesMailboxPoliciesSupported())
                return;

            base.Execute();
        }
    }
}
