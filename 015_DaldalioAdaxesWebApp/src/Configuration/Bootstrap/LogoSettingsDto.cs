/*
 * Logo state sent to the client. Url is null when no logo image is stored.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Bootstrap;

public class LogoSettingsDto
{
    public bool Enabled { get; set; }

    public string Url { get; set; }
}
