/*
 * Immutable identifier of an Exchange configuration object, made of its identifier type, a
 * required value and an optional display name.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    public class ExchangeConfigurationObjectIdentifier
    {
        #region Members

        private ExchangeConfigurationObjectIdentifierType type;
        private string value;
        private string displayName;

        #endregion

        #region Constructors

        /// <summary>
        /// Only value is checked: a null value throws ArgumentNullException, while a null
        /// displayName is kept as it is.
        /// </summary>
        public ExchangeConfigurationObjectIdentifier(ExchangeConfigurationObjectIdentifierType type, string value, string displayName)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            this.type = type;
            this.value = value;
            this.displayName = displayName;
        }

        #endregion

        public ExchangeConfigurationObjectIdentifierType Type
        {
            get
            {
                return type;
            }
        }

        public string Value
        {
            get
            {
                return value;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }
    }
}
