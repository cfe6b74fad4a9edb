/*
 * Requirement holding a group count and character groups; Type always returns CharGroups, and
 * PasswordRequirementDto lists this class as a derived type.
 */
namespace Daldalio.Adaxes.Models.Directory.Password;

[Serializable]
public class CharGroupsRequirementDto : PasswordRequirementDto
{
    public override PasswordRequirementType Type => PasswordRequirementType.CharGroups;


    public int MinGroupCount { get; set; }


    public PasswordCharGroup[] CharGroups { get; set; }
}
