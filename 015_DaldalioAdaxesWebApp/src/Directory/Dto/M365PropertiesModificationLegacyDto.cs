using System;
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365;

namespace Daldalio.Adaxes.Web.App.Directory.Dto
{
    /// <summary>
    /// This class exists only for backward compatibility.
    /// In previous versions information about changing properties of Microsoft 365 objects
    /// was passed via a set of properties of <see cref="Adaxes.Models.Directory.DirectoryPropertyModificationDto"/>,
    /// while since 3.14 a set of this properties is encapsulated in a sub- object of
    /// <see cref="Adaxes.Models.Directory.DirectoryPropertyModificationDto"/>. 
    /// </summary>
    [Obsolete]
    public class M365PropertiesModificationLegacyDto
    {
        /// <summary>
        /// Gets or sets location (country or region) where the Microsoft 365 user consumes licensed service plans.
        /// </summary>
        public string LocationName { get; set; }
        /// <summary>
        /// Gets or sets value whether user sign-in is blocked for user corresponding to the object.
        /// </summary>
        public bool? SignInBlocked { get; set; }
        /// <summary>
        /// Gets or sets set of Microsoft 365 user license modification details. 
        /// </summary>
        public M365LicenseModificationLegacy[] LicenseModifications { get; set; }
    }
}
