/*
 * Read-only snapshot of a user's Office 365 account: location, sign-in block flag, creation flag,
 * last directory sync time and licenses. A license can be looked up by SKU part number, ignoring
 * case.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Office365
{
    using System;
    using System.Collections.Generic;

    public class O365AccountProperties
    {
        private bool isCreated;
        private string locationName;
        private bool signInBlocked;
        private List<O365LicenseInfo> licenses;

        private DateTime? lastDirSyncTimeUtc;
        public O365AccountProperties(string locationName, List<O365LicenseInfo> licenses, bool signInBlocked, bool isCreated, DateTime? lastDirSyncTimeUtc)
        {
            // A null list becomes empty, so Licenses and GetLicenseInfo never see null.
            this.licenses = licenses ?? new List<O365LicenseInfo>();

            this.locationName = locationName;
            this.signInBlocked = signInBlocked;
            this.isCreated = isCreated;
            // DateTime.MinValue is treated as no sync and stored as null, so callers only need to
            // test HasValue.
            this.lastDirSyncTimeUtc = lastDirSyncTimeUtc == DateTime.MinValue ? null : lastDirSyncTimeUtc;
        }

        public string LocationName { get { return this.locationName; } }
        public bool SignInBlocked { get { return this.signInBlocked; } }
        /// <summary>
        /// Each read wraps the list in a new read-only view that reflects the underlying list
        /// rather than copying it.
        /// </summary>
        public IReadOnlyList<O365LicenseInfo> Licenses { get { return this.licenses.AsReadOnly(); } }
        public bool IsCreated { get { return this.isCreated; } }
        public DateTime? LastDirSyncTimeUtc { get { return this.lastDirSyncTimeUtc; } }

        /// <summary>
        /// Returns the first license whose SKU part number equals the argument ignoring case, so
        /// "abc" matches "ABC"; returns null when none matches.
        /// </summary>
        public O365LicenseInfo GetLicenseInfo(string skuPartNumber)
        {
            O365LicenseInfo result = null;
            foreach (O365LicenseInfo v in Licenses)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(v.Sku.SkuPartNumber, skuPartNumber))
                {
                    result = v;
                    break;
                }
            }

            return result;
        }
    }
}
