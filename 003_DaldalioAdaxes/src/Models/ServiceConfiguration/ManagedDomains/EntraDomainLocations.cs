namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    /// <summary>
    /// Locations of users, groups and resources in Entra cache.
    /// You can assign any names to these locations and use them with the Active View search Location column.
    /// </summary>
    public class EntraDomainLocations
    {
        /// <summary>
        /// Location of users
        /// </summary>
        public string? Users { get; set; }

        /// <summary>
        /// Location of groups
        /// </summary>
        public string? Groups { get; set; }

        /// <summary>
        /// Location of resources
        /// </summary>
        public string? Resources { get; set; }
    }
}
