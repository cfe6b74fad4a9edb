/*
 * Invalid-license status, with no fields beyond the shared user count.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
    public class LicensingStatusInvalidDto : LicensingStatusDto
    {
        public const string Type = "invalid";
    }
}
