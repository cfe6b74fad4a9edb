using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    /// <summary>
    /// Base class for <see cref="AuthWindowsParameters"/> and <see cref="AuthCredentialsParameters"/>.
    /// </summary>
    public abstract class AuthBaseParameters
    {
        /// <summary>
        /// Type of authentication.
        /// </summary>
        public abstract AuthParametersType Type { get; }

        /// <summary>
        /// Initializes a new instance of the authentication parameters.
        /// </summary>
        /// <param name="signatureKey">
        /// RSA public key.
        /// </param>
        protected AuthBaseParameters(RsaPublicKey signatureKey)
        {
            this.signatureKey = signatureKey;
        }

        /// <summary>
        /// RSA public key.
        /// </summary>
        [CustomValidation(typeof(AuthBaseParameters), "ValidateSignatureKey")]
        public RsaPublicKey SignatureKey
        {
            get
            {
                return signatureKey;
            }
        }

        private readonly RsaPublicKey signatureKey;

        /// <summary>
        /// Validates RSA public key. 
        /// </summary>
        public static ValidationResult ValidateSignatureKey(RsaPublicKey value, ValidationContext validationContext)
        {
            // A missing key counts as valid; only a key that is supplied is checked.
            if (value == null)
            {
                return ValidationResult.Success;
            }

            if (value.IsValid())
            {
                return ValidationResult.Success;
            }            
            else
            {
                return new ValidationResult(Strings.ErrorSignatureKeyIsNotValid);
            }
        }
    }
}
