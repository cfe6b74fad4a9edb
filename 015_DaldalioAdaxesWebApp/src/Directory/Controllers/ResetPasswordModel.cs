/*
 * Request model for a password reset: a password, a password template, reset options and whether
 * to unlock the account. Nothing here requires either the password or the template.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Common.AccessControl;

using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.AccessControl;
using SecuritySensitiveData = Daldalio.Adaxes.Web.Common.AccessControl.SecuritySensitiveData;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class ResetPasswordModel
	{
		private SecuritySensitiveData password;
		private string passwordTemplate;
		private ResetPasswordOptions options;
		private bool unlockAccount;

		public ResetPasswordModel( SecuritySensitiveData password, string passwordTemplate, ResetPasswordOptions options, bool unlockAccount )
		{
			this.password = password;
			this.passwordTemplate = passwordTemplate;
			// Null options are replaced with ResetPasswordOptions built from three nulls, so
			// Options is never null after construction.
			this.options = options ?? new ResetPasswordOptions( null, null, null );
			this.unlockAccount = unlockAccount;
		}

		public SecuritySensitiveData Password { get { return password; } }
		public string PasswordTemplate { get { return passwordTemplate; } }
		public ResetPasswordOptions Options { get { return options; } }
		public bool UnlockAccount { get { return unlockAccount; } }
	}
}
