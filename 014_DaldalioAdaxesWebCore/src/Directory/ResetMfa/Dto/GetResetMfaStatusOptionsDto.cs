/*
 * Two flags selecting which MFA reset statuses a status query asks for.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Dto;

public class GetResetMfaStatusOptionsDto
{
    public bool Need365Status { get; set; }

    public bool NeedAdaxesStatus { get; set; }
}
