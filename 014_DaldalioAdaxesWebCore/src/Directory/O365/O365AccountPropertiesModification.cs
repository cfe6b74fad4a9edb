using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Web.Core.Utils.Json;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Directory.O365
{
    using Json = Newtonsoft.Json;

    /// <summary>
    /// Represents properties of an Office 365 account to modify.
    /// </summary>
    public class O365AccountPropertiesModification
    {
        private string locationName;
        private bool signInBlocked;
        private List<O365LicenseModification> licenseModifications;

        /// <summary>
        /// Initializes an instance of the
        /// <see cref="O365AccountPropertiesModification"/> class with the specified
        /// parameters.
        /// </summary>
        /// <param name="locationName">
        /// The usage location of the Office 365 account.
        /// </param>
        /// <param name="signInBlocked">
        /// Indicates whether sign in with given credentials is blocked.
        /// </param>
        /// <param name="licenseModifications">
        /// The information about how to modify licenses of Office 365 account.
        /// </param>
        public O365AccountPropertiesModification(string locationName, bool signInBlocked,
            List<O365LicenseModification>? licenseModifications)
        {
            this.locationName = locationName;
            this.signInBlocked = signInBlocked;
            // A null list becomes empty; LocationName is stored as given, with no null check.
            this.licenseModifications
                = licenseModifications ?? new List<O365LicenseModification>();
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
        /// Gets the licenses modifications of the Office 365 account.
        /// </summary>
        /// <value>
        /// An read-only collection that contains the licenses modifications of the
        /// Office 365 account.
        /// </value>
        public IReadOnlyList<O365LicenseModification> LicenseModifications =>
            licenseModifications.AsReadOnly();

        /// <summary>
        /// Gets a license modification of the Office 365 account that corresponds to the
        /// specified license SKU part number.
        /// </summary>
        /// <param name="skuPartNumber">The SKU part number.</param>
        /// <returns>
        /// License modification of the Office 365 account that corresponds to the
        /// specified license SKU part number.
        /// </returns>
        public O365LicenseModification? GetLicenseModification(string skuPartNumber)
        {
            // The first modification with a case-insensitively equal SKU part number is returned;
            // null when there is none.
            O365LicenseModification? licenseModification = null;

            foreach (var modification in LicenseModifications)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(
                    modification.SkuPartNumber, skuPartNumber))
                {
                    licenseModification = modification;
                    break;
                }
            }

            return licenseModification;
        }
    }
}
