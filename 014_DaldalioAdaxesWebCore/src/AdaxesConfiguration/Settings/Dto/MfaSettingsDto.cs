/*
 * Two flags the MFA settings handler fills to say which resets apply.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Settings.Dto;

public class MfaSettingsDto
{
    public bool ResetForM365Applicable { get; set; }

    public bool AuthAppsResetApplicable { get; set; }
}
