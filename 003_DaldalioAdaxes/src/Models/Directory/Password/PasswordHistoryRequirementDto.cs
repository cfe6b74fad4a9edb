/*
 * History requirement holding one length; Type always returns PasswordHistory.
 */
namespace Daldalio.Adaxes.Models.Directory.Password;

[Serializable]
public class PasswordHistoryRequirementDto : PasswordRequirementDto
{
    public override PasswordRequirementType Type => PasswordRequirementType.PasswordHistory;


    public int HistoryLength { get; set; }
}
