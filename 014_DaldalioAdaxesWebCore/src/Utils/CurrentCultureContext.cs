/*
 * Swaps the current thread's culture and UI culture for the life of a using block, saving the
 * previous values in the constructor and writing them back on Dispose.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	public sealed class CurrentCultureContext : IDisposable
	{
		private CultureInfo origCurrentCulture;
		private CultureInfo origCurrentUICulture;

		public CurrentCultureContext(
			CultureInfo currentCulture,
			CultureInfo currentUICulture)
		{
			// Both arguments are checked before any thread state changes, so a null argument
			// throws and leaves the thread's cultures untouched.
			if (currentCulture == null)
			{
				throw new ArgumentNullException("currentCulture");
			}

			if (currentUICulture == null)
			{
				throw new ArgumentNullException("currentUICulture");
			}

			this.origCurrentCulture = Thread.CurrentThread.CurrentCulture;
			this.origCurrentUICulture = Thread.CurrentThread.CurrentUICulture;

			Thread.CurrentThread.CurrentCulture = currentCulture;
			Thread.CurrentThread.CurrentUICulture = currentUICulture;
		}

		/// <summary>
		/// Writes to whichever thread calls it, so it must run on the thread that created the
		/// context.
		/// </summary>
		public void Dispose()
		{
			Thread.CurrentThread.CurrentCulture = origCurrentCulture;
			Thread.CurrentThread.CurrentUICulture = origCurrentUICulture;
		}
	}
}
