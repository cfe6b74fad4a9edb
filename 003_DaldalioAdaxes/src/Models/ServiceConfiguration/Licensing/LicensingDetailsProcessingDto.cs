/*
 * Licensing details variant with no fields, identified in JSON only by its discriminator.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    public class LicensingDetailsProcessingDto : LicensingDetailsBaseDto
    {
        public const string Type = "processing";
    }
}
