/*
 * Sign-in page options sent to the client. Each HTML part is null unless its customization flag is
 * enabled.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Bootstrap;

public class PreAuthPageSettingsDto
{
    public string TopPartHtml { get; set; }

    public string BottomPartHtml { get; set; }

    public bool HelpSupport { get; set; }

    public bool Languages { get; set; }

    public PreAuthUsernameSettingsDto Username { get; set; }
}
