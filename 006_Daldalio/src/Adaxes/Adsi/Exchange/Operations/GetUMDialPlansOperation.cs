using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets list of unified messaging dial plans.
    /// </summary>
    internal class GetUMDialPlansOperation : GetConfigurationObjectOperation<UMDialPlanBuilder>
    {
        /// <param name="exchangeOrganization">Exchange organization whose UM diap plans will be obtained.</param>
        public GetUMDialPlansOperation(ExchangeOrganization exchangeOrganization)
            : base(exchangeOrganization)
        {
        }

        /// <inheritdoc />
        protected override string Description
        {
            get { return Adaxes.Resources.AdsiStrings.GetExchangeUMDialPlans; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // Unified messaging dial plans exist only where UM is supported; otherwise the result
            // stays empty.
            if (!ExchangeOrganization.IsUnifiedMessagingSupported())
                return;

            base.Execute();
        }
    }
}
