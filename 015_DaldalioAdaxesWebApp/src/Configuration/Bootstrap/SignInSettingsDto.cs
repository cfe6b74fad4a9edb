/*
 * Sign-in options sent to the client: the automatic logon type and the TOTP settings.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Bootstrap;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

public class SignInSettingsDto
{
    public AutoLogonType AutoLogon { get; set; }

    public SignInTotpSettingsDto Totp { get; set; }
}
