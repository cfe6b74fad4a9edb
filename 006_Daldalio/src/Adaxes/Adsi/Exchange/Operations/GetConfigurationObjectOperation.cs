using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Base class for operation of getting configuration objects.
    /// </summary>
    internal abstract class GetConfigurationObjectOperation<T> : ExchangeOperation where T : ExchangeConfigurationObjectBuilder
    {
        /// <summary>
        /// Given by the caller rather than taken from a target object, since these operations read
        /// organization-wide settings.
        /// </summary>
        private readonly ExchangeOrganization exchangeOrganization;
        private readonly List<T> resultObjects = new List<T>();

        /// <summary>
        /// Sets the object name for "performing of an operation upon the object" action description.
        /// </summary>
        protected abstract string Description
        {
            get;
        }

        /// <param name="exchangeOrganization">Exchange organization whose parameters will be obtained.</param>
        protected GetConfigurationObjectOperation(ExchangeOrganization exchangeOrganization)
        {
            this.exchangeOrganization = exchangeOrganization;
        }

        /// <inheritdoc />
        public override ExchangeOrganization ExchangeOrganization
        {
            get { return exchangeOrganization; }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Produces the description followed by the organization clause in parentheses, then a
            // full stop.
            StringBuilder sb = new StringBuilder();

            sb.Append(Description);
            sb.Append(" (");
            sb.AppendFormat(System.Globalization.CultureInfo.CurrentCulture,
                            Adaxes.Resources.AdsiStrings.ExchangeOperationOrganizationTemplate, ExchangeOrganization.DisplayName);
            sb.Append(").");

            return sb.ToString();
        }

        /// <summary>
        /// Filled by the Exchange interface that runs the operation; it stays empty if the
        /// organization does not support the policy kind.
        /// </summary>
        public List<T> ResultObjects
        {
            get { return resultObjects; }
        }
    }
}
