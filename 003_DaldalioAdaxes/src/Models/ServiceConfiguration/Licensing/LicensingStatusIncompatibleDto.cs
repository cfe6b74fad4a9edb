using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    /// <summary>
    /// Status when the license does not cover the current version; the two dates allow comparison,
    /// e.g. a current release later than the latest one at issue.
    /// </summary>
    public class LicensingStatusIncompatibleDto : LicensingStatusDto
    {
        public const string Type = "incompatible";

        /// <summary>
        /// The release date of the latest version released at the date of license issue (UTC).
        /// </summary>
        public DateTime ReleaseDateLatest { get; set; }

        /// <summary>
        /// The release date of the current Adaxes version (UTC).
        /// </summary>
        public DateTime ReleaseDateCurrent { get; set; }

        /// <summary>
        /// Current version of the Adaxes software.
        /// </summary>
        public string? VersionCurrent { get; set; }
    }
}
