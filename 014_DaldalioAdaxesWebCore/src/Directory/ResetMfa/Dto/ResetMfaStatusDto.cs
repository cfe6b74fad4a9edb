/*
 * Reply to a status query: whether a Microsoft 365 reset is possible, plus activated apps.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Dto;

using Daldalio.Adaxes.Web.Core.Directory.AuthApps;

public class ResetMfaStatusDto
{
    public bool CanResetInM365 { get; set; }

    public AuthApplication[]? AdaxesActivatedApps { get; set; }
}
