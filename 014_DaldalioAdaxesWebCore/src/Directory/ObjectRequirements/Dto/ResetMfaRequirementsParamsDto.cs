/*
 * Holds two independent flags saying where an MFA reset is permitted.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Dto;

public class ResetMfaRequirementsParamsDto
{
	public bool CanResetInM365 { get; set; }

	public bool CanResetInAdaxes { get; set; }
}
