/*
 * Asks whether an on-premises Exchange organization has a hybrid configuration and keeps the
 * answer, which an API sets, in Result. Organizations with no server of version 2010 or later skip
 * the API run entirely.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets <see cref="OnPremiseExchangeOrganization.HasOrganizationHybridConfiguration"/> value.
    /// </summary>
    internal class HasOrganizationHybridConfigurationOperation : ExchangeOperation
    {
        private readonly OnPremiseExchangeOrganization exchangeOrganization;
        /// <summary>
        /// Defaults to false and keeps that value when Execute skips the run.
        /// </summary>
        private bool result;

        /// <param name="exchangeOrganization">Exchange organization.</param>
        public HasOrganizationHybridConfigurationOperation(OnPremiseExchangeOrganization exchangeOrganization)
        {
            this.exchangeOrganization = exchangeOrganization;
        }

        /// <inheritdoc />
        public override ExchangeOrganization ExchangeOrganization
        {
            get { return exchangeOrganization; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            // No API is called unless at least one server is version 2010 or later; in that case
            // Result stays false and no log entries are added.
            if (!exchangeOrganization.ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010))
                return;

            base.Execute();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Uses the organization's display name, because this operation has no target object.
            return string.Format(
                System.Globalization.CultureInfo.CurrentCulture, Adaxes.Resources.AdsiStrings.GetExchangeHybridConfigurationOpName,
                exchangeOrganization.DisplayName);
        }

        /// <summary>
        /// Result of the operation execution.
        /// </summary>
        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
