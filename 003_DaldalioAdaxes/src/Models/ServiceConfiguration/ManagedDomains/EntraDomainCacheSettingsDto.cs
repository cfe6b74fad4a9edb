namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    /// <summary>
    /// EntraDomainCache settings.
    /// </summary>
    public class EntraDomainCacheSettingsDto
    {
        /// <summary>
        /// ES and AD can use one single local SQL database called EntraDomainCache to track all entraDomainCache objects of a managed domain. It speeds up Active View and improves data collection.
        /// </summary>
        public EntraDomainCacheOwnerSettingsDto? MaintainedBy { get; set; }

        /// <summary>
        /// How often all entraDomainCache objects are checked for external changes.
        /// </summary>
        public int CheckInterval { get; set; }
    }
}
