using System;
using System.Configuration;
using System.Security.Principal;
using System.Web;
using System.Web.Configuration;

namespace Daldalio.Adaxes.Web.Apm
{
	/// <summary>
	/// Impersonates user identity that was set in web.config. If nothing was set, does nothing.
	/// </summary>
	internal class Impersonator : IDisposable
	{
		private const string identitySectionName = "system.web/identity";
		private WindowsIdentity currentUser;
		private WindowsImpersonationContext impersonationContext;

		/// <summary>
		/// Must be constructed while the configured identity is current, because that identity is
		/// captured here to be restored later.
		/// </summary>
		public Impersonator()
		{
			IdentitySection identitySection = (IdentitySection)ConfigurationManager.GetSection(identitySectionName);

			if (identitySection != null && identitySection.Impersonate)
			{
				// current app user
				this.currentUser = WindowsIdentity.GetCurrent();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void ImpersonateIfRequired()
		{
			// Null when the identity section is missing or impersonation is off.
			if (currentUser == null)
				return;

			// we are now impersonated user
			WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();

			// if impersonated user is already current user
			if (currentIdentity != null && StringComparer.OrdinalIgnoreCase.Equals(currentIdentity.Name, currentUser.Name))
				return;

			// The returned context reverts to the identity that was current before this call, and
			// Dispose performs that revert.
			impersonationContext = currentUser.Impersonate();
		}

		private void Dispose(bool disposing)
		{
			if (disposing && impersonationContext != null)
			{
				impersonationContext.Dispose();
				impersonationContext = null;
			}
		}
	}
}
