using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Base class for exchange mail proxy address.
    /// </summary>
    public abstract class ExchangeProxyAddress
    {
        /// <summary>
        /// Mailbox email address is primary.
        /// </summary>
        private bool isPrimary;

        /// <summary>
        /// Mailbox email address is valid.
        /// </summary>
        private bool isValid;

        /// <summary>
        /// Gets mailbox proxy address type.
        /// </summary>
        /// <value>
        /// Mailbox proxy address type.
        /// </value>
        public abstract ADM_EXCHANGE_ADDRTYPE_ENUM AddressType { get; }

        /// <summary>
        /// Gets or sets a value indicating whether mailbox email address is primary.
        /// </summary>
        /// <value>
        /// The value indicating whether mailbox email address is primary.
        /// </value>
        public bool IsPrimary
        {
            // Nothing here prevents several addresses from being marked primary at once.
            get
            {
                return this.isPrimary;
            }

            set
            {
                this.isPrimary = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ExchangeProxyAddress" /> is valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            // Plain stored flag; no validation is done in this class.
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }
    }
}
