using System;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Updates
{
    /// <summary>
    /// Update version information.
    /// </summary>
    public class CheckForUpdatesVersionDto
    {
        /// <summary>
        /// Version number
        /// </summary>
        public string? Version { get; set; }

        /// <summary>
        /// Commercial version information, if current Adaxes version is a commercial version
        /// </summary>
        public CheckForUpdatesCommercialVersionDto? CommercialVersion { get; set; }

        /// <summary>
        /// Version release date.
        /// </summary>
        public DateTime ReleaseDate { get; set; }
    }
}
