/*
 * Holds a unified messaging proxy address as two fields, extension and phone context, and rebuilds
 * the text on every read of Address. Changes made through Address, Extension or PhoneContext all
 * go through the Address setter. That setter compares ignoring case, validates, raises the
 * changing event, splits the text into the two fields, and raises the changed event. SplitAddress
 * and JoinAddress convert between the text and the fields, and DialPlanName derives a name from
 * the phone context.
 */
using System;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// A unified messaging proxy address ("EUM:extension;phone-context=dialplan.domain"): the
    /// extension of the mailbox in the dial plan named by the phone context.
    /// </summary>
    [Serializable]
    internal class AdmExchangeUMProxyAddress : AdmExchangeProxyAddress, IAdmExchangeUMProxyAddress
    {
        #region Private Members

        /// <summary>
        /// The error code carried by the DirectoryComException thrown when a value fails IsValid.
        /// </summary>
        private const int BadParameterError = unchecked((int)0x80005008);

        /// <summary>
        /// Separates the extension from the phone context in the address.
        /// </summary>
        private const char PartsSeparator = ';';

        /// <summary>
        /// Splitting strips this prefix (matched ignoring case) and joining always writes it back
        /// in lower case. So "100;PHONE-CONTEXT=dp.x" reads back as "100;phone-context=dp.x".
        /// </summary>
        private const string PhoneContextPrefix = "phone-context=";

        private string extension;
        private string phoneContext;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the address from its text after the "eum:" prefix; nothing is validated.
        /// </summary>
        public AdmExchangeUMProxyAddress(string address)
        {
            // Text without ';' becomes the extension alone, with a null phone context; null text
            // leaves both fields null.
            SplitAddress(address, out this.extension, out this.phoneContext);
        }

        /// <summary>
        /// Builds the address from its parts; nothing is validated.
        /// </summary>
        public AdmExchangeUMProxyAddress(string extension, string phoneContext)
        {
            this.extension = extension;
            this.phoneContext = phoneContext;
        }

        #endregion

        #region IAdmExchangeProxyAddress Members

        public override string Address
        {
            get
            {
                // The text is rebuilt on each read, so it can differ from what was set, for
                // example in the case or presence of the prefix.
                return JoinAddress(this.extension, this.phoneContext);
            }
            set
            {
                // The setter compares against the rebuilt text ignoring case, so setting the same
                // address in other letter case does nothing and raises no events.
                if (!StringComparer.OrdinalIgnoreCase.Equals(this.Address, value))
                {
                    string errorMessage;
                    if (!IsValid(value, out errorMessage))
                    {
                        throw new DirectoryComException(errorMessage, BadParameterError);
                    }

                    // The changing event sees the old value, the changed event the new one.
                    PropertyChangingEventArgs<string> eventArgs = new PropertyChangingEventArgs<string>(value);
                    OnAddressChanging(eventArgs);
                    SplitAddress(value, out this.extension, out this.phoneContext);
                    OnAddressChanged(EventArgs.Empty);
                }
            }
        }

        public override ADM_EXCHANGE_ADDRTYPE_ENUM AddressType
        {
            get { return ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_EUM; }
        }

        public override string Prefix
        {
            get { return EumPrefix; }
        }

        #endregion

        #region IAdmExchangeUMProxyAddress Members

        public string Extension
        {
            get { return this.extension; }
            // Changing one part goes through the Address setter, so it is validated as a whole
            // address and raises the same events. Setting Extension to "" gives
            // ";phone-context=dp.x", which IsValid rejects because the extension is empty.
            set { this.Address = JoinAddress(value, this.phoneContext); }
        }

        public string PhoneContext
        {
            get { return this.phoneContext; }
            // Setting a null or empty phone context makes JoinAddress return the bare extension,
            // such as "100", which IsValid rejects because it has no phone context.
            set { this.Address = JoinAddress(this.extension, value); }
        }

        /// <summary>
        /// Gets the dial plan name: the phone context up to its first dot.
        /// </summary>
        public string DialPlanName
        {
            get
            {
                // A null or empty phone context is returned as it is, so the result can be null.
                if (string.IsNullOrEmpty(this.phoneContext))
                {
                    return this.phoneContext;
                }

                // For "dp.x.com" the result is "dp"; a context without a dot is returned whole.
                int dotIndex = this.phoneContext.IndexOf('.');
                return dotIndex < 0 ? this.phoneContext : this.phoneContext.Substring(0, dotIndex);
            }
        }

        #endregion

        #region Overrides

        protected override AdmExchangeProxyAddress CreateAddressForCloning()
        {
            // The copy takes the two parts directly rather than splitting the joined text again.
            return new AdmExchangeUMProxyAddress(this.extension, this.phoneContext);
        }

        protected override bool IsValid(string addressArg, out string errorMessage)
        {
            if (string.IsNullOrEmpty(addressArg))
            {
                errorMessage = AdsiStrings.ErrorSpecifiedAddressNotValid;
                return false;
            }

            if (string.IsNullOrEmpty(addressArg.Trim()))
            {
                // Text made only of spaces gets its own message rather than the generic one.
                errorMessage = AdsiStrings.ErrorEmailAddressCannotBeSpaces;
                return false;
            }

            string extensionPart;
            string phoneContextPart;
            // Validation splits the text the same way the setter stores it, and both parts must be
            // non-empty. "100" fails for lack of ';', "100;phone-context=" fails with an empty
            // context, and "100;dp.x" passes because the prefix is optional.
            SplitAddress(addressArg, out extensionPart, out phoneContextPart);
            if (string.IsNullOrEmpty(extensionPart) || string.IsNullOrEmpty(phoneContextPart))
            {
                errorMessage = AdsiStrings.ErrorSpecifiedAddressNotValid;
                return false;
            }

            errorMessage = null;
            return true;
        }

        #endregion

        #region Private Methods

        private static void SplitAddress(string address, out string extension, out string phoneContext)
        {
            // Both outputs start as null, so every early return leaves defined values.
            extension = null;
            phoneContext = null;
            if (address == null)
            {
                return;
            }

            // Only the first ';' separates the parts; later ones stay in the phone context, so
            // "1;a;b" gives the extension "1" and the context "a;b".
            int separatorIndex = address.IndexOf(PartsSeparator);
            if (separatorIndex < 0)
            {
                extension = address;
                return;
            }

            extension = address.Substring(0, separatorIndex);
            string rest = address.Substring(separatorIndex + 1);
            phoneContext = rest.StartsWith(PhoneContextPrefix, StringComparison.OrdinalIgnoreCase)
                ? rest.Substring(PhoneContextPrefix.Length)
                : rest;
        }

        private static string JoinAddress(string extension, string phoneContext)
        {
            // Two null parts give null instead of a bare separator, so an address built from
            // nothing reads as null.
            if (extension == null && phoneContext == null)
            {
                return null;
            }

            // Without a phone context only the extension is returned, with no separator or prefix.
            if (string.IsNullOrEmpty(phoneContext))
            {
                return extension;
            }

            return extension + PartsSeparator + PhoneContextPrefix + phoneContext;
        }

        #endregion
    }
}
