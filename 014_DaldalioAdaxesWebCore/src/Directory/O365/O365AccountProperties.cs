using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Core.Utils.Json;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Directory.O365
{
    using Json = Newtonsoft.Json;

    /// <summary>
    /// Represents properties of an Office 365 account.
    /// </summary>
    public class O365AccountProperties
    {
        /// <summary>
        /// LocationName may be null even though it is declared non-null, since the constructor
        /// accepts null without checking.
        /// </summary>
        private bool isCreated;
        private string locationName;
        private bool signInBlocked;
        private List<O365LicenseInfo> licenses;
        private DateTime? lastDirSyncTimeUtc;

        /// <summary>
        /// Initializes an instance of the <see cref="O365AccountProperties"/> class with
        /// the specified parameters.
        /// </summary>
        /// <param name="locationName">
        /// The usage location of the Office 365 account.
        /// </param>
        /// <param name="licenses">
        /// The licenses information of the Office 365 account
        /// </param>
        /// <param name="signInBlocked">
        /// Indicates whether sign in with given credentials is blocked.
        /// </param>
        /// <param name="isCreated">
        /// Value indicates whether the Office 365 account was previously created
        /// (was migrated to Adaxes).
        /// </param>
        /// <param name="lastDirSyncTimeUtc">
        /// Time of last directory synchronization for this Office 365 account.
        /// </param>
        public O365AccountProperties(string? locationName,
            List<O365LicenseInfo>? licenses, bool signInBlocked, bool isCreated,
            DateTime? lastDirSyncTimeUtc)
        {
            // A null licence list becomes empty, so Licenses and GetLicenseInfo never see null.
            this.licenses = licenses ?? new List<O365LicenseInfo>();
            this.locationName = locationName!;
            this.signInBlocked = signInBlocked;
            this.isCreated = isCreated;
            // DateTime.MinValue is treated as "never synchronized" and stored as null, so callers
            // only need to check HasValue.
            this.lastDirSyncTimeUtc = lastDirSyncTimeUtc == DateTime.MinValue
                ? null
                : lastDirSyncTimeUtc;
        }

        /// <summary>
        /// Gets the usage location of the Office 365 account.
        /// </summary>
        /// <value>
        /// The usage location of the Office 365 account.
        /// </value>
        public string LocationName => locationName;

        /// <summary>
        /// Gets a value indicating whether sign in with given credentials is blocked.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if sign in with given credentials is blocked;
        /// otherwise, <see langword="false"/>.
        /// </value>
        public bool SignInBlocked => signInBlocked;

        /// <summary>
        /// Gets the licenses information of the Office 365 account.
        /// </summary>
        /// <value>
        /// An read-only collection that contains the licenses information of the
        /// Office 365 account.
        /// </value>
        public IReadOnlyList<O365LicenseInfo> Licenses => licenses.AsReadOnly();

        /// <summary>
        /// Gets a value indicating whether the Office 365 account was previously created
        /// (was migrated to Adaxes).
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the Office 365 account was previously created;
        /// otherwise, <see langword="false"/>.
        /// </value>
        public bool IsCreated => isCreated;

        /// <summary>
        /// Gets the time of last directory synchronization for this Office 365 account.
        /// </summary>
        /// <value>
        /// Time of last directory synchronization for this Office 365 account.
        /// </value>
        public DateTime? LastDirSyncTimeUtc => lastDirSyncTimeUtc;

        /// <summary>
        /// Gets the license information for the specified SKU part number.
        /// </summary>
        /// <param name="skuPartNumber">The SKU part number.</param>
        /// <returns>License information for the specified SKU part number.</returns>
        public O365LicenseInfo? GetLicenseInfo(string skuPartNumber)
        {
            // Matches the SKU part number case-insensitively and returns the first match, or null
            // when none is found or the argument is null.
            O365LicenseInfo? licenseInfo = null;

            foreach (var license in Licenses)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    license.Sku.SkuPartNumber, skuPartNumber))
                {
                    licenseInfo = license;
                    break;
                }
            }

            return licenseInfo;
        }
    }
}
