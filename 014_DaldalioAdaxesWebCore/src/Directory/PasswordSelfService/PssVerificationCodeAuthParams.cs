/*
 * Holds the settings for verification-code authentication in password self-service. These are a
 * directory property name and its value, whether the property may be modified, whether the step
 * can be bypassed, the code length and the verification type. Everything is stored in read-only
 * fields and exposed through matching properties. Only the property name is checked.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    public class PssVerificationCodeAuthParams
    {
        private readonly string propertyName;
        private readonly bool isPropertyModificationAllowed;
        private readonly string propertyValue;
        private readonly bool canBeBypassed;
        /// <summary>
        /// Not range-checked, so a length of zero or a negative length is stored as given.
        /// </summary>
        private readonly int codeLength;
        private readonly PssVerificationCodeAuthType verificationType;

        public PssVerificationCodeAuthParams(string propertyName, bool isPropertyModificationAllowed, string propertyValue, bool canBeBypassed, int codeLength,
            PssVerificationCodeAuthType verificationType)
        {
            // propertyName goes through ExceptionHelper.ThrowIfNullOrEmpty before any field is
            // assigned. propertyValue gets no such check and may be null or empty.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            this.propertyName = propertyName;
            this.isPropertyModificationAllowed = isPropertyModificationAllowed;
            this.propertyValue = propertyValue;
            this.canBeBypassed = canBeBypassed;
            this.codeLength = codeLength;
            this.verificationType = verificationType;
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public bool IsPropertyModificationAllowed
        {
            get { return isPropertyModificationAllowed; }
        }

        public string PropertyValue
        {
            get { return propertyValue; }
        }

        public bool CanBeBypassed
        {
            get { return canBeBypassed; }
        }

        public int CodeLength
        {
            get { return codeLength; }
        }

        public PssVerificationCodeAuthType VerificationType
        {
            get { return verificationType; }
        }
    }
}
