/*
 * Polls the configuration-set settings object every five minutes and signals LicenseVerifier when
 * its license blob changes. The first tick only records uSNChanged and the blob as a baseline.
 * Later ticks skip work while uSNChanged stays the same. When it moves, the blob is read again,
 * and OnLicenseChanged is called only if the bytes differ, because other settings changes also
 * move the USN. Errors are logged as event 2803 and the next tick tries again.
 */
using System;
using System.Timers;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Management;
using Timer = System.Timers.Timer;

namespace Daldalio.Adaxes.Licensing
{
    /// <summary>
    /// Provides methods to track license changes.
    /// </summary>
    internal static class LicenseWatcher
    {
        /// <summary>
        /// 1000 × 60 × 5 = 300000 milliseconds.
        /// </summary>
        private const double interval = 1000 * 60 * 5; // 5 min

        private static Timer timer;

        private static readonly object watcherSyncRoot = new object();

        private static long lastUsnChanged;
        private static byte[] lastLicense;

        /// <summary>
        /// Starts watching for license changes.
        /// </summary>
        public static void StartWatching()
        {
            // A second call finds the timer already set and returns, so only one timer is ever
            // started.
            lock (watcherSyncRoot)
            {
                if (timer != null)
                {
                    return;
                }

                timer = new Timer(interval);
                timer.Elapsed += OnTimer;
                // AutoReset makes Elapsed fire repeatedly instead of once.
                timer.AutoReset = true;
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Returns whether we are watching for license changes.
        /// </summary>
        public static bool IsWatching()
        {
            lock (watcherSyncRoot)
            {
                return (timer != null);
            }
        }

        /// <summary>
        /// Fired periodically to check if license has been changed.
        /// </summary>
        private static void OnTimer(object sender, ElapsedEventArgs e)
        {
            try
            {
                var contentSetSettings = AdmObjectBinder.BindToObject(
                    AdmConfigurationSetSettings.ConfigurationSetSettingsPath,
                    null, false, null) as IAdmObject;

                AdsLargeInteger lint = new AdsLargeInteger();
                lint = AdsiHelper.GetAttributeValue(contentSetSettings, "uSNChanged", lint, false);
                long currentUsnChanged = AdsLargeInteger.ToInt64(lint);
                // Zero serves as "no baseline yet", so the first successful read sets the state
                // without raising a change.
                if (lastUsnChanged == 0)
                {                    
                    lastUsnChanged = currentUsnChanged;
                    lastLicense = AdsiHelper.GetAttributeValue<byte[]>(contentSetSettings, "adm-LicenseInfo", null, false);
                }
                else if (lastUsnChanged != currentUsnChanged)
                {
                    lastUsnChanged = currentUsnChanged;
                    
                    byte[] currentLicense = AdsiHelper.GetAttributeValue<byte[]>(contentSetSettings, "adm-LicenseInfo", null, false);
                    // A change is a null/non-null mismatch or byte arrays that differ element by
                    // element; matching bytes under a new USN do not raise OnLicenseChanged.
                    if (((currentLicense == null) && (lastLicense != null)) ||
                        ((currentLicense != null) && (lastLicense == null)) ||
                        (!System.Collections.StructuralComparisons.StructuralEqualityComparer.Equals(currentLicense, lastLicense)))
                    {
                        lastLicense = currentLicense;
                        LicenseVerifier.OnLicenseChanged();
                    }                    
                }
            }
            catch (Exception ex)
            {
                Logger.Log(2803, new Utils.SystemLog.LogMessageOptions { Exception = ex });
            }
            
        }
    }
}
