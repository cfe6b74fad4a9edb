namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    /// <summary>
    /// Optional EntraDomainCache owner settings.
    /// </summary>
    public class EntraDomainCacheOwnerSettingsDto
    {
        /// <summary>
        /// AdaxesService server name or IP address to use for EntraDomainCache maintenance.
        /// </summary>
        public string? ServiceHost { get; set; }

        /// <summary>
        /// Flag indicating whether the ownership should be removed in case of multiple failed attempts
        /// </summary>
        public bool AutoReassign { get; set; }
    }
}
