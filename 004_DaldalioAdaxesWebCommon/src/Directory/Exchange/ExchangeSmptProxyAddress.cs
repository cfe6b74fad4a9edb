using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Represents an Exchange SMPT proxy address
    /// </summary>
    public class ExchangeSmptProxyAddress : ExchangeProxyAddress
    {
        #region Fields

        private string address; 
        #endregion

        #region Abstract member implementation

        /// <summary>
        /// Gets the address type.
        /// </summary>
        public override ADM_EXCHANGE_ADDRTYPE_ENUM AddressType
        {
            get { return ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP; }
        }

        #endregion

        #region Overriden Members

        /// <summary>
        /// Returns a value which indicates whether another <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare to this instance.</param>
        /// <returns>
        ///   <see langword="true" /> if the specified <see cref="System.Object" /> is equal
        /// to the current instance; otherwise, <see langword="false" />.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var ar = obj as ExchangeSmptProxyAddress;

            if (ar == null)
            {
                return false;
            }

            // string comparison fileds
            if (!StringComparer.Ordinal.Equals(this.address, ar.address))
            {
                return false;
            }

            // non string comparison fileds
            if (this.IsPrimary != ar.IsPrimary)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="ExchangeSmptProxyAddress"/>.
        /// </returns>
        public override int GetHashCode()
        {
            int hashCode = 776397253;
            // IsPrimary and the constant SMTP type are folded in, so primary and non-primary
            // copies of an address hash differently, matching Equals.
            hashCode = hashCode ^ (this.IsPrimary ? 397 : 0);
            hashCode = hashCode ^ this.AddressType.GetHashCode();
            // A null address leaves the hash at the base value mixed with IsPrimary and type,
            // consistent with two null addresses being equal.
            if (this.address != null)
            {
                hashCode = (hashCode * 397) ^ StringComparer.Ordinal.GetHashCode(this.address);
            }

            return hashCode;
        }

        #endregion                  

        #region Public properties

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public string Address
        {
            get { return address; }
            set { address = value; }
        } 
        #endregion
    }
}
