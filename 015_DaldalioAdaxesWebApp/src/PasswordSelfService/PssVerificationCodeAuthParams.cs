using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    /// <summary>
    /// Represents parameters of code based authentication via mail or mobile phone.
    /// </summary>
    public class PssVerificationCodeAuthParams
    {
        readonly string propertyName;
        readonly bool isPropertyModificationAllowed;
        readonly bool isPropertyEmpty;
        readonly bool canBeBypassed;
        readonly PssCodeBasedVerificationType verificationType;

        /// <summary>
        /// Initializes a new instance of the <see cref="PssVerificationCodeAuthParams"/> class.
        /// </summary>
        /// <param name="propertyName">
        /// The name of an AD attribute containing verification code over email/phone.
        /// </param>
        /// <param name="isPropertyModificationAllowed">
        /// If true, the verification information property is modifiable by users.
        /// </param>
        /// <param name="isPropertyEmpty">
        /// If true, the verification information property is empty.
        /// </param>
        /// <param name="canBeBypassed">
        /// If true, the authentication method is optional.
        /// </param>
        /// <param name="verificationType">
        /// Specifies which verification methods are allowed.
        /// </param>
        public PssVerificationCodeAuthParams(
            string propertyName,
            bool isPropertyModificationAllowed,
            bool isPropertyEmpty,
            bool canBeBypassed,
            PssCodeBasedVerificationType verificationType)
        {
            // Only the property name is validated here; the flags and the verification type are
            // stored exactly as passed.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            this.propertyName = propertyName;
            this.isPropertyModificationAllowed = isPropertyModificationAllowed;
            this.isPropertyEmpty = isPropertyEmpty;
            this.canBeBypassed = canBeBypassed;
            this.verificationType = verificationType;
        }


        /// <summary>
        /// Gets the name of an AD attribute containing verification code over email/phone.
        /// </summary>
        public string PropertyName
        {
            get { return this.propertyName; }
        }

        /// <summary>
        /// Gets a value indicating whether the verification information property is 
        /// modifiable by a user.
        /// </summary>
        public bool IsPropertyModificationAllowed
        {
            get { return this.isPropertyModificationAllowed; }
        }

        /// <summary>
        /// Gets a value indicating whether the verification information property is empty.
        /// </summary>
        /// <value>
        /// True if the user may set an authentication value.
        /// </value>
        /// <remarks>
        /// If this value is true, a user may set an authentication value. This information is
        /// useful only if IsPropertyModificationAllowed is set to true.
        /// </remarks>
        public bool IsPropertyEmpty
        {
            // This value says whether the attribute currently holds a value, not whether the user
            // may change it; combine it with IsPropertyModificationAllowed before offering an
            // edit.
            get { return this.isPropertyEmpty; }
        }

        /// <summary>
        /// Gets a value indicating whether the authentication method is optional.
        /// </summary>
        public bool CanBeBypassed
        {
            get { return this.canBeBypassed; }
        }

        /// <summary>
        /// Gets the information if to use mail or mobile
        /// </summary>
        public PssCodeBasedVerificationType VerificationType
        {
            get { return this.verificationType; }
        }
    }
}
