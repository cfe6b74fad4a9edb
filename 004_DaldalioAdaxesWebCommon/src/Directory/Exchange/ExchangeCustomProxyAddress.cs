using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Represents custom mailbox proxy address.
    /// </summary>
    /// <seealso cref="Daldalio.Adaxes.Web.Common.Directory.Exchange.ExchangeProxyAddress" />
    public class ExchangeCustomProxyAddress : ExchangeProxyAddress
    {
        /// <summary>
        /// Mailbox email address. "user@domain".
        /// </summary>
        private string address;
        /// <summary>
        /// Mailbox email address prefix i.e. proxy address type.
        /// </summary>
        private string prefix;

        /// <summary>
        /// Gets mailbox proxy address type.
        /// </summary>
        /// <value>
        /// Mailbox proxy address type.
        /// Always ADM_EXCHANGE_ADDRTYPE_TYPE_CUSTOM.
        /// </value>
        public override ADM_EXCHANGE_ADDRTYPE_ENUM AddressType
        {
            get
            {
                // Constant for this class, so it adds the same value to every hash code.
                return ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_TYPE_CUSTOM;
            }
        }

        #region Operations overriding

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // This uses as rather than comparing exact runtime types, so an instance of a subclass
            // can compare equal to an instance of this class.
            var another = obj as ExchangeCustomProxyAddress; // Not compare object type (we're unable to create SmtpAddress)
            if (another == null)
            {
                return false;
            }

            // Case-sensitive comparison, so addresses that differ only in letter case are not
            // equal.
            if (!StringComparer.Ordinal.Equals(this.address, another.address))
            {
                return false;
            }

            // The prefix is compared case-sensitively as well.
            if (!StringComparer.Ordinal.Equals(this.prefix, another.prefix))
            {
                return false;
            }

            // IsValid takes no part in equality; two addresses that differ only in validity
            // compare equal.
            return this.IsPrimary == another.IsPrimary;
        }

        public override int GetHashCode()
        {
            // The hash uses the same fields as Equals, plus the constant address type and without
            // IsValid, so equal objects get equal hashes.
            int hash = -1240284580;
            hash ^= this.IsPrimary ? 397 : 0;
            hash ^= this.AddressType.GetHashCode();
            // A null address is skipped rather than hashed, matching Equals, where two null
            // addresses compare equal.
            if (this.address != null)
            {
                // Multiplying by 397 before mixing in each string makes the result depend on field
                // order.
                hash = hash * 397 ^ StringComparer.Ordinal.GetHashCode(this.address);
            }

            if (this.prefix != null)
            {
                hash = hash * 397 ^ StringComparer.Ordinal.GetHashCode(this.prefix);
            }

            return hash;
        }

        #endregion

        /// <summary>
        /// Gets or sets mailbox email address in the form username@domain.
        /// </summary>
        /// <value>
        /// Mailbox email address.
        /// </value>
        public string Address
        {
            get
            {
                return this.address;
            }

            set
            {
                // Changing the address or prefix changes the hash code, so do not mutate an
                // instance while it is a key in a hash set or dictionary.
                this.address = value;
            }
        }

        /// <summary>
        /// Gets or sets proxy address prefix (eg. SIP, X500, X400 etc).
        /// </summary>
        /// <value>
        /// Mailbox email type.
        /// </value>
        public string Prefix
        {
            get
            {
                return this.prefix;
            }

            set
            {
                this.prefix = value;
            }
        }
    }
}
