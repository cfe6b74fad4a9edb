/*
 * Requirement holding the strings a password must not contain; Type always returns
 * MustNotContainUsername.
 */
namespace Daldalio.Adaxes.Models.Directory.Password;

[Serializable]
public class MustNotContainUsernameRequirementDto : PasswordRequirementDto
{
    public override PasswordRequirementType Type => PasswordRequirementType.MustNotContainUsername;


    public string[] MustNotContain { get; set; }
}
