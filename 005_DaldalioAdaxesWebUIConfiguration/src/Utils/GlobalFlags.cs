/*
 * Holds process-wide static state: restore and backup counters whose flags read true while the
 * count is above zero, a lazily defaulted culture, and a design-mode switch.
 */
using System.Globalization;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	static class GlobalFlags
	{
		#region Fields (3)

		private static int restoreStartCount;
		private static int backupStartCount;
		private static CultureInfo currentCulture;
        #endregion Fields

        #region Properties (6)

		internal static int RestoreStartCount
		{
			get { return restoreStartCount; }
			set { restoreStartCount = value; }
		}

		internal static bool IsRestoring
		{
			get { return RestoreStartCount > 0; }
		}

		internal static int BackupStartCount
		{
			get { return backupStartCount; }
			set { backupStartCount = value; }
		}

		internal static bool IsBackupRunning
		{
			get { return BackupStartCount > 0; }
		}

		internal static CultureInfo CurrentCulture
		{
			// The UI culture is captured on first read and kept; assigning null makes the next
			// read capture it again.
			get { return currentCulture ?? (currentCulture = CultureInfo.CurrentUICulture); }
			set { currentCulture = value; }
		}

		internal static bool IsDesignMode { get; set; }
        #endregion Properties
	}
}
