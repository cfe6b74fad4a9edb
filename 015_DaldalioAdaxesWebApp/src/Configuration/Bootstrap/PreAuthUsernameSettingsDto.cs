/*
 * Username options for the sign-in page, derived from the configuration's username settings.
 * ExampleText is null unless enabled.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Bootstrap;

public class PreAuthUsernameSettingsDto
{
    public bool CustomAllowed { get; set; }

    public bool DomainlessAllowed { get; set; }

    public bool RememberEnabled { get; set; }

    public string ExampleText { get; set; }
}
