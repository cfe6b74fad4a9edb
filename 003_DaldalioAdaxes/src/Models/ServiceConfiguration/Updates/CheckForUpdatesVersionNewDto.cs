namespace Daldalio.Adaxes.Models.ServiceConfiguration.Updates
{
    /// <summary>
    /// New version information.
    /// </summary>
    public class CheckForUpdatesVersionNewDto : CheckForUpdatesVersionDto
    {
        /// <summary>
        /// Release notes URL.
        /// </summary>
        public string? WhatsNewUrl { get; set; }

        /// <summary>
        /// True - update is allowed by license (has Software Update Protection (SUP) subscription or not yet ended).
        /// False - update is not allowed by license because it requires Software Update Protection (SUP) subscription and SUP expiry date had passed.
        /// </summary>
        public bool AllowedByLicense { get; set; }

        /// <summary>
        /// Nonnull when `AllowedByLicense` is `false` - reason why update is not allowed by license.
        /// </summary>
        public string? LicenseRestrictionReason { get; set; }
    }
}
