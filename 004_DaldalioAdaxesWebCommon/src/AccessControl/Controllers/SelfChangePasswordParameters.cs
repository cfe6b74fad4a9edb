/*
 * Request body for a self password change: the username, the old and new passwords as encrypted
 * SecuritySensitiveData, and optional brute-force parameters.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
	public class SelfChangePasswordParameters
	{
		string username;
		SecuritySensitiveData newPassword;
		SecuritySensitiveData oldPassword;
		BruteForceProtectionParameters bruteForceProtectionParameters;

		/// <summary>
		/// Takes the old password before the new one; any argument may be null, and the controller
		/// substitutes empty strings or default protection parameters.
		/// </summary>
		public SelfChangePasswordParameters(
			string username,
			SecuritySensitiveData oldPassword,
			SecuritySensitiveData newPassword,
			BruteForceProtectionParameters bruteForceProtectionParameters)
		{
			this.username = username;
			this.newPassword = newPassword;
			this.oldPassword = oldPassword;
			this.bruteForceProtectionParameters = bruteForceProtectionParameters;
		}

		/// <summary>
		/// Only the username is marked required for model validation.
		/// </summary>
		[Required]
		public string Username
		{
			get { return username; }
		}

		public SecuritySensitiveData OldPassword
		{
			get { return oldPassword; }
		}

		public SecuritySensitiveData NewPassword
		{
			get { return newPassword; }
		}

		public BruteForceProtectionParameters BruteForceProtectionParameters
		{
			get { return this.bruteForceProtectionParameters; }
		}

	}
}
