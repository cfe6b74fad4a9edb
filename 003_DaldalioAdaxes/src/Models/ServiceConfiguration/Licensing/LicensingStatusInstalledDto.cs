using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    /// <summary>
    /// Installed license; ExpirationDate may be null.
    /// </summary>
    public class LicensingStatusInstalledDto : LicensingStatusDto
    {
        public const string Type = "installed";

        /// <summary>
        /// Expiration date of the license (UTC)
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Maximum number of users.
        /// </summary>
        public int UsersMax { get; set; }

    }
}
