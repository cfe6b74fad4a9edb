/*
 * Immutable request model that carries the old and new passwords, each wrapped as
 * SecuritySensitiveData. The constructor stores both values as given, with no null check, and only
 * getters expose them.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl;
using SecuritySensitiveData = Daldalio.Adaxes.Web.Common.AccessControl.SecuritySensitiveData;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class ChangePasswordModel
	{
		private SecuritySensitiveData oldPassword;
		private SecuritySensitiveData newPassword;

		public ChangePasswordModel( SecuritySensitiveData oldPassword, SecuritySensitiveData newPassword )
		{
			this.oldPassword = oldPassword;
			this.newPassword = newPassword;
		}

		public SecuritySensitiveData OldPassword { get { return oldPassword; } }
		public SecuritySensitiveData NewPassword { get { return newPassword; } }
	}
}
