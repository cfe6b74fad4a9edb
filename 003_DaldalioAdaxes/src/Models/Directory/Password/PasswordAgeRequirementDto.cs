/*
 * Password age requirement whose minimum age in days may be null.
 */
namespace Daldalio.Adaxes.Models.Directory.Password;

[Serializable]
public class PasswordAgeRequirementDto : PasswordRequirementDto
{
    public override PasswordRequirementType Type => PasswordRequirementType.PasswordAge;


    public int? MinAgeDays { get; set; }
}
