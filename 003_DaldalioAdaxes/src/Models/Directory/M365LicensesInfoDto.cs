/*
 * Aggregates licenses, the apps they contain, and per-license app settings.
 */
namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public class M365LicensesInfoDto
{
    /// <summary>
    /// A shared instance whose arrays are empty rather than null.
    /// </summary>
    public static readonly M365LicensesInfoDto Empty = new()
    {
        Licenses = [],
        Apps = [],
        AppsSettings = [],
    };


    public M365LicenseDto[] Licenses { get; set; }


    public M365AppDto[] Apps { get; set; }


    public M365LicenseAppsSettingsDto[] AppsSettings { get; set; }
}
