/*
 * Holds the inputs of a self-service password change, namely the caller's authentication
 * parameters, the new password and the security question parameters, with value equality over all
 * three.
 */
using System;
using Daldalio.Adaxes.Web.Common.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// The constructor rejects null for each member, so every instance holds three non-null values.
	/// </summary>
	public class SelfChangePasswordParameters
	{
		private AuthenticationParameters authenticationParameters;
		private string newPassword;
		private Web.Core.AccessControl.SecurityQuestionParameters securityQuestionParameters;
		/// <summary>
		/// SelfChangePasswordParameters constructor.
		/// </summary>
		/// <param name="authenticationParameters">Authentication parameters.</param>
		/// <param name="newPassword">New password.</param>
		/// <param name="securityQuestionParameters">Security question parameters.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="authenticationParameters"/> is null or 
		/// <paramref name="newPassword"/> is null or
		/// <paramref name="securityQuestionParameters"/> is null.
		/// </exception>
		public SelfChangePasswordParameters(
			AuthenticationParameters authenticationParameters,
			string newPassword,
			Web.Core.AccessControl.SecurityQuestionParameters securityQuestionParameters)
		{
			if (authenticationParameters == null)
				throw new ArgumentNullException("authenticationParameters");
			if (newPassword == null)
				throw new ArgumentNullException("newPassword");
			if (securityQuestionParameters == null)
				throw new ArgumentNullException("securityQuestionParameters");

			this.authenticationParameters = authenticationParameters;
			this.securityQuestionParameters = securityQuestionParameters;
			this.newPassword = newPassword;
		}
		/// <summary>
		/// Equal when the new passwords match exactly (case-sensitive ordinal) and the security
		/// question and authentication parameters are equal by their own Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			SelfChangePasswordParameters otherObj = obj as SelfChangePasswordParameters;
			if (otherObj == null)
				return false;
			if (!StringComparer.Ordinal.Equals(this.newPassword, otherObj.NewPassword))
				return false;
			if (!this.securityQuestionParameters.Equals(otherObj.SecurityQuestionParameters))
				return false;
			if (!this.authenticationParameters.Equals(otherObj.AuthenticationParameters))
				return false;
			return true;
		}
		/// <summary>
		/// <see cref="Object.GetHashCode"/>
		/// </summary>
		public override int GetHashCode()
		{
			// XORs a fixed constant with the members' hashes. The password hash ignores case while
			// Equals does not; this stays consistent because ordinally equal strings also hash
			// equally ignoring case, and passwords differing only in case simply share a hash.
			return -2098490455 ^ (this.newPassword == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(newPassword))
				^ (this.securityQuestionParameters == null ? 0 : this.securityQuestionParameters.GetHashCode())
				^ (this.authenticationParameters == null ? 0 : this.authenticationParameters.GetHashCode());
		}

		/// <summary>
		/// Read-only accessors; the fields are never reassigned after construction.
		/// </summary>
		public AuthenticationParameters AuthenticationParameters
		{
			get { return authenticationParameters; }
		}
		public string NewPassword
		{
			get { return newPassword; }
		}
		public Web.Core.AccessControl.SecurityQuestionParameters SecurityQuestionParameters
		{
			get { return securityQuestionParameters; }
		} 
	}
}
