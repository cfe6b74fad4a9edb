/*
 * Abstract root for licensing details, serialized polymorphically by System.Text.Json with each
 * derived type's Type constant as discriminator.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    [JsonPolymorphic]
    [JsonDerivedType(typeof(LicensingDetailsProcessingDto), LicensingDetailsProcessingDto.Type)]
    [JsonDerivedType(typeof(LicensingDetailsDto), LicensingDetailsDto.Type)]
    public abstract class LicensingDetailsBaseDto
    {
    }
}
