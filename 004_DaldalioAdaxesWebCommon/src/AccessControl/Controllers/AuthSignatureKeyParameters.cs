/*
 * Base for request parameters that carry an optional RSA public key for request signing, with a
 * data-annotation check that the key can be imported.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
	using System.ComponentModel.DataAnnotations;
	using Resources;
	using Daldalio.Adaxes.Web.Core.AccessControl;

	public abstract class AuthSignatureKeyParameters : AuthBaseParameters
	{
		private RsaPublicKey signatureKey;

		protected AuthSignatureKeyParameters(RsaPublicKey signatureKey)
			: base(signatureKey)
		{
			this.signatureKey = signatureKey;
		}

		/// <summary>
		/// The validation method is found by its name string, so renaming ValidateSignatureKey
		/// silently breaks this check.
		/// </summary>
		[CustomValidation(typeof(AuthSignatureKeyParameters), "ValidateSignatureKey")]
		public RsaPublicKey SignatureKey
		{
			get { return this.signatureKey; }
		}

		public static ValidationResult ValidateSignatureKey(RsaPublicKey value, ValidationContext validationContext)
		{
			// A missing key is accepted. A supplied key must pass RsaPublicKey.IsValid, which
			// fails when its modulus and exponent cannot be imported.
			if (value == null)
			{
				return ValidationResult.Success;
			}

			bool isValid = value.IsValid();

			if (isValid)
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
