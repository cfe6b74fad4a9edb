namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    /// <summary>
    /// Synced objects settings.
    /// </summary>
    public class EntraDomainSyncedObjectsSettingsDto
    {
        /// <summary>
        /// Management type. Unspecified - On-Prem or Hybrid - Entra. OnPrem - Adaxes Web Interface or Control Console. None - You cannot make changes to the objects.
        /// </summary>
        public EntraDomainSyncManagementType ManagementType { get; set; }

        /// <summary>
        /// Comma-separated list of on-premises domains adds from which you can manage the Entra objects (e.g. adatum.com,contoso.com). Leave empty to manage from anywhere.
        /// </summary>
        public string[]? ManageFromSpecificDomains { get; set; }
    }
}
