namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    /// <summary>
    /// A subset of ManagedDomainInfoDto properties for initial user input.
    /// </summary>
    public class ManagedDomainInitialInfoDto
    {
        /// <summary>
        /// Initial Active Directory domain name to manage.
        /// </summary>
        public string? DomainName { get; set; }
    }
}
