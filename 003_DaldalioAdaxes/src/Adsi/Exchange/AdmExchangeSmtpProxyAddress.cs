/*
 * Represents an SMTP proxy address whose whole text sits in one field. The constructor and cloning
 * store the text as given, and only the Address setter checks it. A value that matches the current
 * text apart from letter case is ignored. Any other value must pass IsValid, or a
 * DirectoryComException is thrown before any event fires. A valid value then raises the changing
 * event, is stored, and raises the changed event, in that order.
 */
using System;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// An SMTP proxy address ("SMTP:user@domain" for the primary one, "smtp:" for the others).
    /// </summary>
    [Serializable]
    internal class AdmExchangeSmtpProxyAddress : AdmExchangeProxyAddress
    {
        #region Private Members

        /// <summary>
        /// The error code carried by the DirectoryComException thrown when a new address fails
        /// IsValid.
        /// </summary>
        private const int BadParameterError = unchecked((int)0x80005008);

        private string address;

        #endregion

        #region Constructor

        /// <summary>
        /// The address is stored without validation; only the Address setter validates.
        /// </summary>
        public AdmExchangeSmtpProxyAddress(string address)
        {
            this.address = address;
        }

        #endregion

        #region IAdmExchangeProxyAddress Members

        public override string Address
        {
            get
            {
                return this.address;
            }
            set
            {
                if (!StringComparer.OrdinalIgnoreCase.Equals(this.address, value))
                {
                    string errorMessage;
                    // Validation runs before the changing event, so listeners never hear of a
                    // value that is then rejected.
                    if (!IsValid(value, out errorMessage))
                    {
                        throw new DirectoryComException(errorMessage, BadParameterError);
                    }

                    // The changing event sees the old value, the changed event the new one.
                    PropertyChangingEventArgs<string> eventArgs = new PropertyChangingEventArgs<string>(value);
                    OnAddressChanging(eventArgs);
                    this.address = value;
                    OnAddressChanged(EventArgs.Empty);
                }
            }
        }

        public override ADM_EXCHANGE_ADDRTYPE_ENUM AddressType
        {
            get { return ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP; }
        }

        public override string Prefix
        {
            get { return SmtpPrefix; }
        }

        #endregion

        #region Overrides

        protected override AdmExchangeProxyAddress CreateAddressForCloning()
        {
            // The copy takes the current text without validating it, just as the constructor does.
            return new AdmExchangeSmtpProxyAddress(this.address);
        }

        protected override bool IsValid(string addressArg, out string errorMessage)
        {
            if (string.IsNullOrEmpty(addressArg))
            {
                errorMessage = AdsiStrings.ErrorSpecifiedAddressNotValid;
                return false;
            }

            // Reached only with non-empty text; text such as "   " trims to empty and gets the
            // spaces-only message instead of the generic one.
            if (string.IsNullOrEmpty(addressArg.Trim()))
            {
                errorMessage = AdsiStrings.ErrorEmailAddressCannotBeSpaces;
                return false;
            }

            // user@domain: one '@' with text on both sides.
            int atIndex = addressArg.IndexOf('@');
            // Worked cases: "@x" fails with index 0, "a@b@c" fails because the first and last '@'
            // differ, "a@" fails with '@' as the last character, and "a@b" passes. The text is not
            // trimmed for this check.
            if (atIndex <= 0 || atIndex != addressArg.LastIndexOf('@') || atIndex == addressArg.Length - 1)
            {
                errorMessage = AdsiStrings.ErrorSpecifiedAddressNotValid;
                return false;
            }

            errorMessage = null;
            return true;
        }

        #endregion
    }
}
