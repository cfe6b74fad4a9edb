using System.Globalization;
using System.Threading;

namespace Daldalio.Adaxes.Web.Migration.UI.Utils
{
    /// <summary>
    /// Process-wide state shared by the wizard.
    /// </summary>
    static internal class GlobalFlags
    {
        /// <summary>
        /// Counts nested or parallel restores; IsRestoring is true while any one is running.
        /// Increments are not atomic.
        /// </summary>
        private static int restoreStartCount = 0;

        private static CultureInfo currentCulture;

        static internal int RestoreStartCount
        {
            get { return restoreStartCount; }
            set { restoreStartCount = value; }
        }

        static internal bool IsRestoring
        {
            get { return RestoreStartCount > 0; }
        }

        /// <summary>
        /// Gets or sets the <see cref="CultureInfo"/> corresponding to the culture applied on the machine on behalf of which the Adaxes application is launched.
        /// </summary>
        /// <remarks>
        /// Initialized to <see cref="Thread.CurrentUICulture"/>.<see cref="CultureInfo"/>
        /// if <see langword="null"/>.
        /// </remarks>
        public static CultureInfo CurrentCulture
        {
            // The first read without a prior set caches the current UI culture.
            get { return currentCulture ?? (currentCulture = CultureInfo.CurrentUICulture); }
            set { currentCulture = value; }
        }
    }
}
