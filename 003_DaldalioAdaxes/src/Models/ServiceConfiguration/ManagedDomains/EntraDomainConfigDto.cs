/*
 * Configuration of an Entra managed domain, grouping app credentials, cloud, synced-object, cache
 * and location settings.
 */
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    public class EntraDomainConfigDto : ManagedDomainConfigDto
    {
        /// <summary>
        /// Discriminator value registered on ManagedDomainConfigDto for this type.
        /// </summary>
        public const string TypeName = "Entra";

        public EntraAppCredentialDto? AppCredentials { get; set; }

        public EntraNationalCloud Cloud { get; set; }

        public EntraDomainSyncedObjectsSettingsDto? SyncedObjects { get; set; }

        public EntraDomainCacheSettingsDto? Cache { get; set; }

        public EntraDomainLocations? Locations { get; set; }
    }
}
