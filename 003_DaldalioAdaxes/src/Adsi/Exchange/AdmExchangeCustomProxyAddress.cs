/*
 * Models a proxy address with a caller-chosen prefix. The constructor rejects a null, empty or
 * whitespace-only prefix but stores any address. Later changes to the address are checked by a
 * validator picked by prefix from a case-insensitive table, falling back to a default validator
 * that rejects null, empty or whitespace-only addresses. A valid change raises a changing
 * notification, stores the value, then raises a changed notification; an invalid one throws before
 * either notification.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents a custom proxy address.
    /// </summary>
    [Serializable]
    internal class AdmExchangeCustomProxyAddress : AdmExchangeProxyAddress
    {
        #region Private Members

        /// <summary>
        /// COM error code carried by the exception the Address setter throws when validation fails.
        /// </summary>
        private const int BadParameterError = unchecked((int)0x80005008);

        private string address;
        private readonly string prefix;

        private abstract class AddressValidator
        {
            /// <summary>
            /// Keys are compared ordinal-ignore-case, so "SIP" and "sip" select the same validator;
            /// a prefix with no entry uses defaultValidator.
            /// </summary>
            private static readonly Dictionary<string, AddressValidator> validators
                = new Dictionary<string, AddressValidator>(StringComparer.OrdinalIgnoreCase);
            private static readonly DefaultAddressValidator defaultValidator = new DefaultAddressValidator();

			public abstract bool IsAddressValid(string address, out string errorMessage);

            public static bool IsAddressValid(string prefix, string address, out string errorMessage)
            {
                AddressValidator validator;
                if (!validators.TryGetValue(prefix, out validator))
                {
                    validator = defaultValidator;
                }

                return validator.IsAddressValid(address, out errorMessage);
            }
        }

        private class DefaultAddressValidator : AddressValidator
        {
            public override bool IsAddressValid(string address, out string errorMessage)
            {
				// Null and "" fail with the generic message, and this check runs first so Trim
				// below is never called on null.
				if (string.IsNullOrEmpty(address))
				{
					errorMessage = AdsiStrings.ErrorSpecifiedAddressNotValid;
					return false;
				}

                // An address such as "   " trims to empty and gets the whitespace-specific message
                // instead.
                if (String.IsNullOrEmpty(address.Trim()))
                {
                    errorMessage = AdsiStrings.ErrorEmailAddressCannotBeSpaces;
                    return false;
                }

                errorMessage = null;
                return true;
            }
        }

        #endregion

        #region Constructor

        /// <exception cref="ArgumentNullException">
        /// <em>prefix</em> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <em>prefix</em> is empty.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <em>prefix</em> contains only whitespaces.
        /// </exception>
        public AdmExchangeCustomProxyAddress(string prefix, string address)
        {
            // Null is handled first so it raises ArgumentNullException; the next check therefore
            // only catches "".
            if (prefix == null)
            {
                throw new ArgumentNullException("prefix");
            }

            if (string.IsNullOrEmpty(prefix))
            {
                throw new ArgumentException(AdsiStrings.ErrorEmailCannotBeEmpty);
            }

            if (string.IsNullOrEmpty(prefix.Trim()))
            {
                throw new ArgumentException(AdsiStrings.ErrorEmailCannotBeSpaces);
            }

            this.prefix = prefix;
            // The address is stored without validation, so it may be null or blank until the
            // setter is used.
            this.address = address;
        }

        #endregion

        #region IAdmExchangeProxyAddress Members

        /// <summary>
        /// Gets or sets the address part of the email including domain.
        /// </summary>
        /// <exception cref="DirectoryComException">
        /// <em>value</em> is semantically incorrect.
        /// </exception>
        public override string Address
        {
            get
            {
                return address;
            }
            set
            {
                // Case-insensitive: setting "USER@X" over "user@x" is a no-op, with no validation,
                // no notifications and the stored casing unchanged.
                if(!StringComparer.OrdinalIgnoreCase.Equals(address, value))
                {
                    string errorMessage;
                    if(!IsValid(value, out errorMessage))
                    {
                        throw new DirectoryComException(errorMessage, BadParameterError);
                    }

                    // The changing notification fires while Address still returns the old value.
                    PropertyChangingEventArgs<string> eventArgs = new PropertyChangingEventArgs<string>(value);
                    OnAddressChanging(eventArgs);
                    address = value;
                    OnAddressChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the address type of the proxy address.
        /// </summary>
        /// <returns>
        /// The type of the address.
        /// </returns>
        public override ADM_EXCHANGE_ADDRTYPE_ENUM AddressType
        {
            get { return ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_CUSTOM; }
        }

        /// <summary>
        /// Get a value which specifies the custom prefix type.
        /// </summary>
        /// <returns>
        /// The value of the custom type.
        /// </returns>
        public override string Prefix
        {
            get { return prefix; }
        }

        #endregion

        #region Overrides

        protected override AdmExchangeProxyAddress CreateAddressForCloning()
        {
            // The clone goes through the prefix checks again, and the address is copied without
            // validation.
            return new AdmExchangeCustomProxyAddress(prefix, address);
        }

        protected override bool IsValid(string addressArg, out string errorMessage)
        {
            // Validation depends on this instance's prefix, so the same address can pass or fail
            // depending on the prefix.
            return AddressValidator.IsAddressValid(prefix, addressArg, out errorMessage);
        }

        #endregion
    }
}
