/*
 * Holds process-wide license state in static fields guarded by one lock object. It exposes that
 * state, together with product details read from the entry assembly, through the IAdmProductInfo
 * members. The state is filled through the internal setters and UpdateDataForCheckForUpdates, and
 * cleared by ResetLicenseState, which the static constructor also calls. The license text getters
 * fall back to pending messages until text or an evaluation expiry is set. CalculateUserAccounts
 * counts matching directory users that are not in the unmanaged accounts cache, and
 * CanUseNewVersionWithCurrentLicense compares a release against the stored license version and
 * upgrade protection date.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Licensing;
using Daldalio.Adaxes.Models.ServiceConfiguration.Licensing;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management
{
    #region AdmProductInfo
    [ComVisible(true)]
    public class AdmProductInfo : AdmMarshalByRefObject, 
        IAdmCheckForUpdatesQueries,
        IAdmProductInfo
    {
        #region Local Data

        /// <summary>
        /// DateTime.MaxValue means not set; GetLicenseInfoText switches to the evaluation message
        /// only once this holds another value.
        /// </summary>
        private static DateTime betaExpirationDate = DateTime.MaxValue;
        private static string licenseInfoText;
        private static string licenseInfoHtml = null;

        private static DateTime evaluationStartDate = DateTime.MinValue;
        private static DateTime evaluationEndDate = DateTime.MaxValue;

        /// <summary>
        /// Null until UpdateDataForCheckForUpdates stores a version; while it is null,
        /// IsLicenseProcessing is true and CanUseNewVersionWithCurrentLicense throws.
        /// </summary>
        private static Version licenseVer;
        private static LicensingStatus licensingStatus;

        private static int licenseMaxAllowedUsers;
        private static DateTime licenseUpgradeProtectionEndDate;
        /// <summary>
        /// Built once during type initialization and shared by every instance through
        /// UserAccountCriteria.
        /// </summary>
        private static readonly Criteria userCriteria = LicenseVerifier.BuildEnabledAndNotExpiredUsersCriteria();

        /// <summary>
        /// A single lock covers all license fields, so each getter or setter sees a whole value and
        /// UpdateDataForCheckForUpdates stores the version and date together.
        /// </summary>
        private static Object licDataSyncRoot = new Object();

        #endregion

        #region .ctor / Static .ctor

        internal AdmProductInfo()
        { }

        static AdmProductInfo()
        {
            // Static field initializers run before this body, so the lock object already exists
            // when ResetLicenseState takes it.
            ResetLicenseState();
        }

        #endregion

        #region Data getters/setters

        // Process-local:

        internal static DateTime BetaExpirationDate
        {
            get
            {
                lock (licDataSyncRoot)
                {
                    return betaExpirationDate;
                }
            }
            set
            {
                lock (licDataSyncRoot)
                {
                    betaExpirationDate = value;
                }
            }
        }

        internal static string LicenseInfoText
        {
            get
            {
                lock (licDataSyncRoot)
                {
                    return licenseInfoText;
                }
            }
            set
            {
                lock (licDataSyncRoot)
                {
                    licenseInfoText = value;
                }
            }
        }

        internal static string LicenseInfoTextHtml
        {
            get
            {
                lock (licDataSyncRoot)
                {
                    return licenseInfoHtml;
                }
            }
            set
            {
                lock (licDataSyncRoot)
                {
                    licenseInfoHtml = value;
                }
            }
        }

        /// <summary>
        /// Write-only here; the value is read back through AllowedUserAccounts.
        /// </summary>
        internal static int LicenseMaxAllowedUsers
        {
            set
            {
                lock (licDataSyncRoot)
                {
                    licenseMaxAllowedUsers = value;
                }
            }
        }

        internal static LicensingStatus LicensingStatus 
        {
            get
            {
                lock(licDataSyncRoot)
                {
                    return licensingStatus;
                }
            }
            set
            {
                lock (licDataSyncRoot)
                {
                    licensingStatus = value;
                }
            }
        }

        /// <summary>
        /// True from type initialization, or after ResetLicenseState, until
        /// UpdateDataForCheckForUpdates supplies a non-null version.
        /// </summary>
        internal static bool IsLicenseProcessing
        {
            get
            {
                lock (licDataSyncRoot)
                {
                    return licenseVer == null;
                }
            }
        }

        internal static DateTime EvaluationStartDate
        {
            get
            {
                lock (licDataSyncRoot)
                {
                    return evaluationStartDate;
                }
            }
            set
            {
                lock (licDataSyncRoot)
                {
                    evaluationStartDate = value;
                }
            }
        }

        internal static DateTime EvaluationEndDate
        {
            get
            {
                lock (licDataSyncRoot)
                {
                    return evaluationEndDate;
                }
            }
            set
            {
                lock (licDataSyncRoot)
                {
                    evaluationEndDate = value;
                }
            }
        }

        internal static void UpdateDataForCheckForUpdates(DateTime upgradeProtectionEndDate,
            Version licenseProductVersion)
        {
            lock (licDataSyncRoot)
            {
                licenseVer = licenseProductVersion;
                licenseUpgradeProtectionEndDate = upgradeProtectionEndDate;
            }
        }

        /// <summary>
        /// Clears the text, version, user limit and upgrade protection date. The beta expiry,
        /// evaluation dates and licensing status are left as they are. The user limit becomes -2,
        /// which AllowedUserAccounts returns until a new limit is set.
        /// </summary>
        internal static void ResetLicenseState()
        {
            lock (licDataSyncRoot)
            {
                licenseInfoText = null;
                licenseInfoHtml = null;
                licenseVer = null;
                licenseMaxAllowedUsers = -2;
                licenseUpgradeProtectionEndDate = DateTime.MinValue;
            }
        }

        #endregion

        #region IAdmProductInfo Members

        public string ProductName
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly();

                // A missing entry assembly and a missing AssemblyProductAttribute both yield an
                // empty string.
                var attrs = assembly != null ? assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false) : Array.Empty<object>();

                if (attrs.Length == 0)
                {
                    return string.Empty;
                }

                return ((AssemblyProductAttribute)attrs[0]).Product;
            }
        }

        public IAdmVersion ProductVersion
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly();
                if (assembly == null)
                {
                    // Without an entry assembly, a default AdmVersion is returned instead of
                    // throwing.
                    return new AdmVersion();
                }
                return new AdmVersion(assembly.GetName().Version);
            }
        }

        public string LicenseInfo
        {
            get 
            {
                return GetLicenseInfoText(false);
            }
        }

        public string LicenseInfoHtml
        {
            get
            {
                return GetLicenseInfoText(true);
            }
        }

        public string LicenseAgreement
        {
            get { return ManagementStrings.EulaText; }
        }

        public string LicenseAgreementHtml
        {
            get { return ManagementStrings.EulaHtml; }
        }

        public IAdmCriteria UserAccountCriteria
        {
            get
            {
                return userCriteria;
            }
        }

        public int AllowedUserAccounts
        {
            get
            {
                lock (licDataSyncRoot)
                {
                    return licenseMaxAllowedUsers;
                }
            }
        }

        public int CalculateUserAccounts()
        {
            // Searches everywhere with the shared user criteria, loading only objectSid and
            // without caching results.
            var searcher = DirectorySearcherBuilder.Everywhere()
                .DoNotCacheResults()
                .AddPropertiesToLoad(new string[] { "objectSid" })
                .Criteria((Criteria)UserAccountCriteria)
                .Build();

            int result = 0;
            using (var enumerator = searcher.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    bool isUnmanaged = false;

                    // Entries without objectSid are counted; only entries whose SID
                    // UnmanagedAccountsCache reports as unmanaged are skipped.
                    if (enumerator.Current != null && 
                        enumerator.Current.Properties.Contains("objectSid"))
                    {
                        Sid sid = new Sid((byte[])enumerator.Current.Properties["objectSid"].Value, 0);
                        isUnmanaged = UnmanagedAccountsCache.Instance.IsAccountUnmanaged(sid);
                    }

                    if (!isUnmanaged)
                    {
                        result ++;
                    }

                    // Yields the thread whenever the running count is a multiple of ten, including
                    // zero, so a run of unmanaged entries before the first counted one yields on
                    // each entry.
                    if (result % 10 == 0)
                    {
                        Thread.Sleep(0);
                    }
                }

                return result;
            }
        }

        public bool CanUseNewVersionWithCurrentLicense(DateTime releaseDateArg, string versionArg)
        {
            lock (licDataSyncRoot)
            {
                // Throws a COM exception with the given HRESULT when no license version is stored
                // yet, and another when the stored version is 0.0.
                if (licenseVer == null)
                {
                    var builder = new ComExceptionBuilder(unchecked((int)0x8000000A), null);
                    throw builder.CreateException();
                }

                if (licenseVer.Major == 0 && licenseVer.Minor == 0)
                {
                    var builder = new ComExceptionBuilder(unchecked((int)0x80004005), null);
                    throw builder.CreateException();
                }

                // versionArg must parse as a System.Version; otherwise the Version constructor
                // throws.
                var version = new Version(versionArg);

                // compare only Major.Minor components, ignore Revision and Build
                var releaseVersion = new Version(version.Major, version.Minor, 0, 0);
                var licenseVersion = new Version(licenseVer.Major, licenseVer.Minor, 0, 0);

                // Example: license 3.14 and release "3.14.9" give 3.14 <= 3.14, so the result is
                // true. Release "3.15.0" is newer, and is allowed only if the upgrade protection
                // end date is on or after releaseDateArg.
                if (releaseVersion <= licenseVersion)
                {
                    return true;
                }

                if (licenseUpgradeProtectionEndDate >= releaseDateArg)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion IAdmProductInfo Members

        #region Private members

        private static string GetLicenseInfoText(bool html)
        {
            // While no beta expiry is set, the stored plain or HTML text is returned, or the
            // matching pending message when that text is null or empty.
            if (BetaExpirationDate == DateTime.MaxValue) //Not set yet
            {
                if (html)
                {
                    if (string.IsNullOrEmpty(LicenseInfoTextHtml))
                        return LicensingStrings.LicensingInfoPendingHtml;
                    else
                        return LicenseInfoTextHtml;
                }
                else
                {
                    if (string.IsNullOrEmpty(LicenseInfoText))
                        return LicensingStrings.LicensingInfoPending;
                    else
                        return LicenseInfoText;
                }
            }

            DateTime expirationDate = BetaExpirationDate;

            // The expiry is formatted as a short date in the current culture.
            string expDateStr = BetaExpirationDate.ToString("d", DateTimeFormatInfo.CurrentInfo);

            DateTime now = DateTime.Now;
            // Today's date at midnight is used so the day count ignores the current time. For
            // example, an expiry at midnight seven days ahead gives timeSpan.Days of 7, and a past
            // expiry gives a negative count.
            DateTime currDate = new DateTime(now.Year, now.Month, now.Day);
            TimeSpan timeSpan = expirationDate - currDate;

            if (html)
            {
                // Both templates take the date string and the remaining days as their two
                // arguments.
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, LicensingStrings.EvalCopyLicenseInfoHtmlTemplate, expDateStr, timeSpan.Days);
            }
            else
            {
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, LicensingStrings.EvalCopyLicenseInfoTemplate, expDateStr, timeSpan.Days);
            }
        }
        #endregion
    }
    #endregion AdmProductInfo
}
