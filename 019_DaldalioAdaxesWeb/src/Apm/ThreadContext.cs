/*
 * Captures the constructing thread's culture and UI culture, plus its Windows identity when the
 * system.web/identity section enables impersonation. ApplyToCurrentThread later puts these onto
 * the thread that runs the work. It impersonates only if that thread's account name differs,
 * ignoring case, and Dispose reverts the impersonation by disposing the stored context. Build the
 * instance on the originating thread, then apply and dispose it on the worker thread.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using System.Web.Configuration;

namespace Daldalio.Adaxes.Web.Apm
{
	/// <summary>
	/// Associates thread with <see cref="WindowsIdentity"/>
	/// and <see cref="CultureInfo"/>.
	/// </summary>
	internal class ThreadContext : IDisposable
	{
		#region Constructor

		/// <summary>
		/// Creates an instance of <see cref="ThreadContext"/> class.
		/// </summary>
		public ThreadContext()
		{
			// If the section is missing or impersonation is off, currentUser stays null and
			// ApplyToCurrentThread changes only the cultures.
			IdentitySection identitySection = (IdentitySection)
				ConfigurationManager.GetSection(identitySectionName);

			if (identitySection != null)
			{
				if (identitySection.Impersonate)
				{
					this.currentUser = WindowsIdentity.GetCurrent();
				}
			}

			// Read here, on the originating thread, because the worker thread may carry different
			// cultures.
			this.currentCulture = Thread.CurrentThread.CurrentCulture;
			this.currentUICulture = Thread.CurrentThread.CurrentUICulture;
		}

		#endregion Constructor

		#region Fields

		private const string identitySectionName = "system.web/identity";

		private WindowsIdentity currentUser;
		private WindowsImpersonationContext impersonationContext;

		private CultureInfo currentCulture;
		private CultureInfo currentUICulture;

		#endregion Fields

		#region IDisposable Members

		/// <summary>
		/// Disposes instance of <see cref="ThreadContext"/>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion IDisposable Members

		#region Methods

		/// <summary>
		/// Applies underlying identity and cultures to the current thread.
		/// </summary>
		public void ApplyToCurrentThread()
		{
			ImpersonateIfRequired();

			Thread.CurrentThread.CurrentCulture = currentCulture;
			Thread.CurrentThread.CurrentUICulture = currentUICulture;
		}

		#endregion Methods

		#region Auxiliary methods

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (impersonationContext != null)
				{
					impersonationContext.Dispose();
					impersonationContext = null;
				}
			}
		}

		private void ImpersonateIfRequired()
		{
			if (currentUser == null)
			{
				return;
			}

			WindowsIdentity currentThreadIdentity =
				WindowsIdentity.GetCurrent();

			if (currentThreadIdentity != null)
			{
				StringComparer comp = StringComparer.OrdinalIgnoreCase;
				// When the names match, no impersonation context is created, so Dispose has
				// nothing to revert.
				if (comp.Equals(currentThreadIdentity.Name, currentUser.Name))
				{
					return;
				}
			}

			impersonationContext = currentUser.Impersonate();
		}

		#endregion Auxiliary methods
	}
}
