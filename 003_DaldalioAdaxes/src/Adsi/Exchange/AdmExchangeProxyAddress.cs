using System;
using System.Linq;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Adsi.Exchange
{
    using Exchange = Daldalio.Adaxes.Interop.Adsi.Exchange;

    /// <summary>
    /// Represents a base class for ADM Exchange proxy addresses.
    /// </summary>
    [Serializable]
    internal abstract class AdmExchangeProxyAddress :
        Exchange.IAdmExchangeProxyAddress, ICloneable
    {
        #region Constants

        /// <summary>
        /// Indicates the SMTP prefix.
        /// </summary>
        public const string SmtpPrefix = "smtp";

        /// <summary>
        /// Indicates the Eum prefix.
        /// </summary>
        public const string EumPrefix = "eum";

        /// <summary>
        /// The character used for separating a prefix and an email address.
        /// </summary>
        public const char Separator = ':';

        #endregion Constants


        #region Abstract Properties

        /// <summary>
        /// Gets or sets an email address of the specified type.
        /// </summary>
        public abstract string Address { get; set; }

        /// <summary>
        /// Returns the type of the email address.
        /// </summary>
        public abstract Exchange.ADM_EXCHANGE_ADDRTYPE_ENUM AddressType { get; }

        /// <summary>
        /// Returns the prefix of the email address.
        /// </summary>
        public abstract string Prefix { get; }

        #endregion Abstract Properties


        #region Public Events

        /// <summary>
        /// Occurs before the <see cref="IsPrimary"/> property value is changed.
        /// </summary>
        public event EventHandler<PropertyChangingEventArgs<bool>> IsPrimaryChanging;

        /// <summary>
        /// Occurs after the <see cref="IsPrimary"/> property value has been changed.
        /// </summary>
        public event EventHandler IsPrimaryChanged;

        /// <summary>
        /// Occurs before the <see cref="Address"/> property value is changed.
        /// </summary>
        public event EventHandler<PropertyChangingEventArgs<string>> AddressChanging;

        /// <summary>
        /// Occurs after the <see cref="Address"/> property value has been changed.
        /// </summary>
        public event EventHandler AddressChanged;

        #endregion Public Events


        #region Explicit Implementations of Exchange.IAdmExchangeProxyAddress

        bool Exchange.IAdmExchangeProxyAddress.AreValueReferencesAllowed
        {
            get { return this.AreValueReferencesAllowed; }
            set { this.AreValueReferencesAllowed = value; }
        }

        string Exchange.IAdmExchangeProxyAddress.Address
        {
            get { return this.Address; }
            set { this.Address = value; }
        }

        bool Exchange.IAdmExchangeProxyAddress.IsPrimary
        {
            get { return this.IsPrimary; }
            set { this.IsPrimary = value; }
        }

        Exchange.ADM_EXCHANGE_ADDRTYPE_ENUM Exchange.IAdmExchangeProxyAddress.AddressType
        {
            get { return this.AddressType; }
        }

        string Exchange.IAdmExchangeProxyAddress.Prefix
        {
            get { return this.Prefix; }
        }

        bool Exchange.IAdmExchangeProxyAddress.IsValid(out string errorMessageArg)
        {
            return this.IsValid(out errorMessageArg);
        }

        string Exchange.IAdmExchangeProxyAddress.ToString()
        {
            return this.ToString();
        }

        #endregion Explicit Implementations of IAdmExchangeProxyAddress


        #region Explicit Implementations of ICloneable

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion Explicit Implementations of ICloneable


        #region Overridden Methods

        /// <summary>
        /// Serves as a string representation of the object.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            return ToString(this.Prefix, this.IsPrimary, this.Address);
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// </summary>
        /// <param name="obj">The Object to compare with the current Object.</param>
        /// <returns>True if the specified Object is equal to the current Object; otherwise, false.</returns>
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

            AdmExchangeProxyAddress other = obj as AdmExchangeProxyAddress;
            if (other == null)
            {
                return false;
            }

            // Prefix and address are compared ignoring case, while address type and primary flag
            // must match exactly. GetHashCode uses the same rules.
            return this.AddressType == other.AddressType &&
                this.IsPrimary == other.IsPrimary &&
                StringComparer.OrdinalIgnoreCase.Equals(this.Prefix, other.Prefix) &&
                StringComparer.OrdinalIgnoreCase.Equals(this.Address, other.Address);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // Prefix is hashed even when null. Address is skipped when null, so a null address
            // adds nothing to the hash.
            int hashCode = this.AddressType.GetHashCode();

            hashCode = (hashCode * 397) ^
                StringComparer.OrdinalIgnoreCase.GetHashCode(this.Prefix);

            if (this.Address != null)
            {
                hashCode = (hashCode * 397) ^
                    StringComparer.OrdinalIgnoreCase.GetHashCode(this.Address);
            }

            hashCode = (hashCode * 397) ^ this.isPrimary.GetHashCode();

            return hashCode;
        }

        #endregion Overridden Methods


        #region 'Public' Properties

        /// <summary>
        /// Gets or sets a value that indicates whether value
        /// references can be used in the object.
        /// </summary>
        public bool AreValueReferencesAllowed
        {
            get { return this.areValueReferencesAllowed; }
            set { this.areValueReferencesAllowed = value; }
        }

        /// <summary>
        /// Determines if the email address is the primary proxy address.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">On attempt to set this
        /// property to <b>true</b> when the object is not valid.</exception>
        public bool IsPrimary
        {
            get { return this.isPrimary; }
            set
            {
                if (this.isPrimary != value)
                {
                    // Only a valid address can become primary. Clearing the primary flag is always
                    // allowed, even on an invalid address.
                    if (value && !this.Valid)
                    {
                        throw new InvalidOperationException(
                            AdsiStrings.ErrorEmailAddrCannotBePrimaryInvalid);
                    }

                    // The events fire only when the value actually changes.
                    SetIsPrimaryUnsafe(value);
                }
            }
        }

        /// <summary>
        /// Determines if the object is valid.
        /// </summary>
        /// <remarks>An object is considered valid if the <see cref="Address"/> property
        /// determines a valid email address.</remarks>
        public bool Valid
        {
            get
            {
                string errorMessage;
                return this.IsValid(out errorMessage);
            }
        }

        #endregion 'Public' Properties


        #region Methods

        /// <summary>
        /// Returns a new instance of the object of the this type with
        /// the <see cref="IsPrimary"/> set to <b>true</b>.
        /// </summary>
        /// <returns>A new instance of the <see cref="AdmExchangeProxyAddress"/>.</returns>
        public AdmExchangeProxyAddress ToPrimary()
        {
            AdmExchangeProxyAddress primaryAddress;
            // If the address is already primary, the same instance is returned rather than a copy.
            if (this.IsPrimary)
            {
                primaryAddress = this;
            }
            else
            {
                primaryAddress = this.Clone();
                // The setter checks validity here, so ToPrimary throws on an invalid address.
                primaryAddress.IsPrimary = true;
            }

            return primaryAddress;
        }

        /// <summary>
        /// Returns a new instance of the object of the this type with
        /// the <see cref="IsPrimary"/> set to <b>false</b>.
        /// </summary>
        /// <returns>A new instance of the <see cref="AdmExchangeProxyAddress"/>.</returns>
        public AdmExchangeProxyAddress ToSecondary()
        {
            AdmExchangeProxyAddress primaryAddress;
            // If the address is already secondary, the same instance is returned rather than a
            // copy.
            if (this.IsPrimary)
            {
                primaryAddress = this.Clone();
                primaryAddress.IsPrimary = false;
            }
            else
            {
                primaryAddress = this;
            }

            return primaryAddress;
        }

        /// <summary>
        /// Parses a specified string and creates an instance of the
        /// <see cref="AdmExchangeProxyAddress"/> according to the settings defined by the string.
        /// </summary>
        /// <param name="str">A string to convert to an email address.</param>
        /// <returns>An instance of the <see cref="AdmExchangeProxyAddress"/>
        /// defined by the specified string.</returns>
        public static AdmExchangeProxyAddress Parse(string str)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(str, nameof(str));

            // Only the first colon separates the prefix, so an address may itself contain colons.
            // For example, "X400:c=a:b" gives the prefix "X400" and the address "c=a:b".
            int separatorPos = str.IndexOf(Separator);

            string prefix, address;
            bool isPrimary;

            if (separatorPos < 0)
            {
                // A string with no prefix is read as a secondary SMTP address.
                prefix = SmtpPrefix;
                address = str;
                isPrimary = false;
            }
            else
            {
                prefix = str.Substring(0, separatorPos);
                // An empty prefix, as in ":user@host", falls back to SMTP. Primary is then decided
                // from that empty prefix, which makes it true.
                if (string.IsNullOrEmpty(prefix))
                {
                    prefix = SmtpPrefix;
                }

                address = str.Substring(separatorPos + 1);
                // A prefix is primary when none of its letters are lowercase. "SMTP" is primary,
                // "smtp" is secondary, and "Smtp" is secondary too.
                isPrimary = prefix.All(ch =>
                {
                    return !char.IsLetter(ch) || char.IsUpper(ch);
                });
            }

            AdmExchangeProxyAddress proxyAddress;

            if (StringComparer.OrdinalIgnoreCase.Equals(prefix, SmtpPrefix))
            {
                proxyAddress = new AdmExchangeSmtpProxyAddress(address);
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(prefix, EumPrefix))
            {
                proxyAddress = new AdmExchangeUMProxyAddress(address);
            }
            else
            {
                // Custom prefixes are stored in lowercase. The primary flag is kept in isPrimary,
                // and ToString puts the case back.
                proxyAddress = new AdmExchangeCustomProxyAddress(prefix.ToLowerInvariant(), address);
            }

            // The field is set directly, so Parse does no validity check and raises no events. A
            // parsed address may be primary even if it is not valid.
            proxyAddress.isPrimary = isPrimary;

            return proxyAddress;
        }

        /// <summary>
        /// Determines if the Object is valid.
        /// </summary>
        /// <param name="errorMessageArg">A parameter that recieves an Error Message if the object
        /// is not valid.</param>
        /// <returns>True if the Object is Valid otherwise false.</returns>
        public bool IsValid(out string errorMessageArg)
        {
            return this.IsValid(this.Address, out errorMessageArg);
        }

        /// <summary>
        /// Creates a copy of the instance of the object.
        /// </summary>
        /// <returns>A copy of the instance of the object.</returns>
        public AdmExchangeProxyAddress Clone()
        {
            AdmExchangeProxyAddress proxyAddress = this.CreateAddressForCloning();

            proxyAddress.AreValueReferencesAllowed = this.AreValueReferencesAllowed;
            // The unsafe setter lets a clone of an invalid primary address stay primary without
            // throwing. The change events still fire on the new instance.
            proxyAddress.SetIsPrimaryUnsafe(this.IsPrimary);

            return proxyAddress;
        }

        #endregion Methods


        #region Internal Methods

        internal virtual void OnIsPrimaryChanging(PropertyChangingEventArgs<bool> args)
        {
            EventHandler<PropertyChangingEventArgs<bool>> handler = this.IsPrimaryChanging;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected virtual void OnIsPrimaryChanged(EventArgs args)
        {
            EventHandler handler = this.IsPrimaryChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        internal virtual void OnAddressChanging(PropertyChangingEventArgs<string> args)
        {
            EventHandler<PropertyChangingEventArgs<string>> handler = this.AddressChanging;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        internal virtual void OnAddressChanged(EventArgs eventArgs)
        {
            EventHandler handler = this.AddressChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        #endregion Internal Methods


        #region Protected Methods

        protected abstract AdmExchangeProxyAddress CreateAddressForCloning();

        protected abstract bool IsValid(string addressArg, out string errorMessage);

        #endregion Protected Methods


        #region Internal Static Methods

        internal static string ToString(string prefix, bool isPrimary, string address)
        {
            // The case of the prefix shows whether the address is primary. For example, ("smtp",
            // true, "a@b") gives "SMTP:a@b", and ("smtp", false, "a@b") gives "smtp:a@b".
            return (isPrimary ? prefix.ToUpperInvariant() :
                    prefix.ToLowerInvariant()) + Separator + address;
        }

        #endregion Internal Static Methods


        #region Internal Methods

        /// <summary>
        /// Sets the flag with no validity check. The changing event fires before the field is set,
        /// and the changed event fires after.
        /// </summary>
        internal void SetIsPrimaryUnsafe(bool value)
        {
            PropertyChangingEventArgs<bool> args =
                new PropertyChangingEventArgs<bool>(value);

            this.OnIsPrimaryChanging(args);

            this.isPrimary = value;

            this.OnIsPrimaryChanged(EventArgs.Empty);
        }

        #endregion Internal Methods

        #region Fields

        private bool isPrimary;

        private bool areValueReferencesAllowed;

        #endregion Fields
    }
}
