namespace Daldalio.Adaxes.Models.ServiceConfiguration.Updates
{
    /// <summary>
    /// Update information and settings.
    /// </summary>
    public class CheckForUpdatesResultDto
    {
        /// <summary>
        /// Current version information.
        /// </summary>
        public CheckForUpdatesVersionCurrentDto? CurrentVersion { get; set; }

        /// <summary>
        /// If new version found (which means update is available), 'AvailableVersion' object is not null, otherwise 'AvailableVersion' is null.
        /// </summary>
        public CheckForUpdatesVersionNewDto? AvailableVersion { get; set; }

        /// <summary>
        /// True - if update installing is scheduled
        /// </summary>
        public bool InstallScheduled { get; set; }
    }
}
