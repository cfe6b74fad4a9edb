/*
 * Immutable identifier for an Exchange configuration object. It pairs a kind, a required value and
 * an optional display name, all fixed at construction and exposed read-only.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto
{
    public class ExchangeConfigurationObjectIdentifier
    {
        private readonly ExchangeConfigurationObjectIdentifierType type;
        private readonly string value;
        private readonly string displayName;

        public ExchangeConfigurationObjectIdentifier(ExchangeConfigurationObjectIdentifierType type, string value, string displayName)
        {
            // Only the value is required; the display name may be null.
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            this.type = type;
            this.value = value;
            this.displayName = displayName;
        }

        public ExchangeConfigurationObjectIdentifierType Type => type;

        public string Value => value;

        public string DisplayName => displayName;
    }
}
