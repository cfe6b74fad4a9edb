/*
 * Groups the app settings that belong to one license id.
 */
namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public class M365LicenseAppsSettingsDto
{
    public string LicenseId { get; set; }


    public M365AppSettingsDto[] Settings { get; set; }
}
