/*
 * Empty abstract base for per-property extra data. System.Text.Json reads and writes it
 * polymorphically, using each subtype's TypeName constant as the discriminator.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using System.Text.Json.Serialization;

    /// <summary>
    /// A subtype that is not listed here cannot be serialized through this base type, so each new
    /// extra-data class needs its own attribute.
    /// </summary>
    [JsonDerivedType(typeof(BooleanExtraDataDto), BooleanExtraDataDto.TypeName)]
    [JsonDerivedType(typeof(EmailFormatExtraDataDto), EmailFormatExtraDataDto.TypeName)]
    [JsonDerivedType(typeof(GroupMembershipTypeExtraDataDto), GroupMembershipTypeExtraDataDto.TypeName)]
    [JsonDerivedType(typeof(GroupTypeExtraDataDto), GroupTypeExtraDataDto.TypeName)]
    [JsonDerivedType(typeof(M365LicensesExtraDataDto), M365LicensesExtraDataDto.TypeName)]
    [JsonDerivedType(typeof(UnicodePwdExtraDataDto), UnicodePwdExtraDataDto.TypeName)]
    [JsonDerivedType(typeof(UserAccountControlExtraDataDto), UserAccountControlExtraDataDto.TypeName)]
    [JsonDerivedType(typeof(DNExtraDataDto), DNExtraDataDto.TypeName)]
    [Serializable]
    public abstract class PropertyExtraDataDto
    {
    }
}
