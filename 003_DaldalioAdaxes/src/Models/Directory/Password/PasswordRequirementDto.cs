using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory.Password;

// note provide deserialization info in derived-most class if it might have derived types as well

[JsonDerivedType(typeof(CharGroupsRequirementDto))]
[JsonDerivedType(typeof(MustNotContainUsernameRequirementDto))]
[JsonDerivedType(typeof(PasswordAgeRequirementDto))]
[JsonDerivedType(typeof(PasswordHistoryRequirementDto))]
[JsonDerivedType(typeof(PasswordLengthRequirementDto))]
[JsonDerivedType(typeof(PlainPasswordRequirementDto))]
[Serializable]
public abstract class PasswordRequirementDto
{
    /// <summary>
    /// Each derived type returns a fixed value that is written as ordinary JSON data. The derived
    /// types are registered without discriminators, so they serialize with their own properties but
    /// cannot be deserialized through this base type.
    /// </summary>
    public abstract PasswordRequirementType Type { get; }
}
