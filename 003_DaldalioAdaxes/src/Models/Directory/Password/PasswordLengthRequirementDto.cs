/*
 * Length requirement holding a minimum length; Type always returns PasswordLength.
 */
namespace Daldalio.Adaxes.Models.Directory.Password;

[Serializable]
public class PasswordLengthRequirementDto : PasswordRequirementDto
{
    public override PasswordRequirementType Type => PasswordRequirementType.PasswordLength;


    public int MinLength { get; set; }
}
