/*
 * Swaps the calling thread's culture and UI culture for the given ones and restores the previous
 * values on Dispose, for use in a using block.
 */
using System;
using System.Globalization;
using System.Threading;

namespace Daldalio.Adaxes.Web.Common.Utils {
    // Changes the current culture and UI culture of the current thread until disposed.

    public sealed class CurrentCultureContext : IDisposable {

        public CurrentCultureContext(CultureInfo currentCulture, CultureInfo currentUICulture) {

            // Both arguments are checked before the thread is touched, so a null argument leaves
            // the thread's cultures unchanged.
            if (currentCulture == null) {
                throw new ArgumentNullException("currentCulture");
            }

            if (currentUICulture == null) {
                throw new ArgumentNullException("currentUICulture");
            }

            this.origCurrentCulture = Thread.CurrentThread.CurrentCulture;
            this.origCurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            Thread.CurrentThread.CurrentCulture = currentCulture;
            Thread.CurrentThread.CurrentUICulture = currentUICulture;
        }

        /// <summary>
        /// Restores the saved cultures on whichever thread calls Dispose, so it must run on the
        /// thread that created the context.
        /// </summary>
        public void Dispose() {
            Thread.CurrentThread.CurrentCulture = this.origCurrentCulture;
            Thread.CurrentThread.CurrentUICulture = this.origCurrentUICulture;
        }

        private CultureInfo origCurrentCulture;
        private CultureInfo origCurrentUICulture;
    }
}
