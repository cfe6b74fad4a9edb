using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory.Criteria.PostFilters
{
    /// <summary>
    /// Serializable version of <see cref="CriteriaPostFilter"/>
    /// </summary>
    ///
    /// <remarks>
    /// Only those post filters that are intended for use in PSH and state protocol have serializable versions.
    /// For other filters, suitable mechanisms to extract and pass their properties must be implemented
    /// (e.g. JSON object -> dictionary (e.g. via <see cref="JsonElement.EnumerateObject"/>) -> public properties
    /// (via <see cref="DictionaryAccessor"/>) -> filter).
    /// Obvious improvements of the legacy stuff (such as attitude towards type names, global registry, etc.) are applied only when convenient.
    /// </remarks>
    [JsonDerivedType(typeof(TotpEnrolledCriteriaPostFilterDto), TotpEnrolledCriteriaPostFilterDto.TypeName)]
    [JsonDerivedType(typeof(ResetMfaCriteriaPostFilterDto), ResetMfaCriteriaPostFilterDto.TypeName)]
    [JsonDerivedType(typeof(CompositeCriteriaPostFilterDto), CompositeCriteriaPostFilterDto.TypeName)]
    [JsonDerivedType(typeof(LastKnownParentCriteriaPostFilterDto), LastKnownParentCriteriaPostFilterDto.TypeName)]
    [JsonDerivedType(typeof(MembershipTypeCriteriaPostFilterDto), MembershipTypeCriteriaPostFilterDto.TypeName)]
    [Serializable]
    [CLSCompliant(false)]
    public abstract class CriteriaPostFilterDto
    {
        /// <summary>
        /// The type name.
        /// </summary>
        public abstract string Type { get; }
    }
}
