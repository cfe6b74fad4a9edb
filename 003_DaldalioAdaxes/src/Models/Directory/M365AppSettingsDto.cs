/*
 * One app's default state and visibility within a license's settings.
 */
namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public class M365AppSettingsDto
{
    public string Id { get; set; }


    public bool DefaultState { get; set; }


    public bool Visible { get; set; }
}
