/*
 * Sign-in request body carrying the username, encrypted password, optional RSA signature key and
 * brute-force parameters, with a format check on the key.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
	public class SignInParameters
	{
		private string username;
		private SecuritySensitiveData password;
		private RsaPublicKey signatureKey;
		private BruteForceProtectionParameters bruteForceProtectionParameters;
			
		public SignInParameters(
			string username, 
			SecuritySensitiveData password, 
			RsaPublicKey signatureKey,
			BruteForceProtectionParameters bruteForceProtectionParameters)
		{
			this.username = username;
			this.password = password;
			this.signatureKey = signatureKey;
			this.bruteForceProtectionParameters = bruteForceProtectionParameters;
		}

		[Required]
		public string Username
		{
			get { return username; }
		}

		public SecuritySensitiveData Password
		{
			get { return password; }
		}

		/// <summary>
		/// Checked through ValidateSignatureKey below when model validation runs.
		/// </summary>
		[CustomValidation(typeof(SignInParameters), "ValidateSignatureKey")]
		public RsaPublicKey SignatureKey
		{
			get { return signatureKey; }
		}

		public BruteForceProtectionParameters BruteForceProtectionParameters
		{
			get { return bruteForceProtectionParameters; }
		}

		/// <summary>
		/// A null key passes here, because SignInOperation decides from the request-signing setting
		/// whether a key is mandatory. A non-null key must pass IsValid; otherwise the localized
		/// invalid-key error is returned.
		/// </summary>
		public static ValidationResult ValidateSignatureKey(RsaPublicKey value, ValidationContext validationContext)
		{
			if (value == null)
			{
				return ValidationResult.Success;
			}

			return value.IsValid() ? ValidationResult.Success : new ValidationResult(Strings.ErrorSignatureKeyIsNotValid);
		}
	}
}
