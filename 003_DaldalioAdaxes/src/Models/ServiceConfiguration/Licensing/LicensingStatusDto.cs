/*
 * Abstract root of the licensing status variants; System.Text.Json reads and writes the
 * discriminator from each of the five derived types' Type constants, so those strings must stay
 * distinct within this hierarchy.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    [JsonPolymorphic]
    [JsonDerivedType(typeof(LicensingStatusProcessingDto), LicensingStatusProcessingDto.Type)]
    [JsonDerivedType(typeof(LicensingStatusEvaluationDto), LicensingStatusEvaluationDto.Type)]
    [JsonDerivedType(typeof(LicensingStatusInstalledDto), LicensingStatusInstalledDto.Type)]
    [JsonDerivedType(typeof(LicensingStatusIncompatibleDto), LicensingStatusIncompatibleDto.Type)]
    [JsonDerivedType(typeof(LicensingStatusInvalidDto), LicensingStatusInvalidDto.Type)]
    public abstract class LicensingStatusDto
    {
        public int UsersRequiringLicense { get; set; }
    }
}
