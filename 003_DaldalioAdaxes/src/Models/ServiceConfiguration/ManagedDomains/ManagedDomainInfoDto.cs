/*
 * Abstract discovery information shared by on-premise and Entra domains, serialized
 * polymorphically through the OnPremise and Entra discriminators.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    /// <summary>
    /// Status and StatusReason live on the base, so both variants carry them; StatusReason is left
    /// out of written JSON when null, and nothing here forces it to be set.
    /// </summary>
    [SuppressMessage("Design", "CA1002: System.Collections.Generic.List<T> expose List parameters is Use Collection<T>, ReadOnlyCollection<T> or KeyedCollection<TKey, TItem> instead", Justification = "Compatibility is ok while using Newtonsoft.Json")]
    [JsonPolymorphic]
    [JsonDerivedType(typeof(OnPremiseDomainInfoDto), OnPremiseDomainInfoDto.TypeName)]
    [JsonDerivedType(typeof(EntraDomainInfoDto), EntraDomainInfoDto.TypeName)]
    public abstract class ManagedDomainInfoDto
    {
        /// <summary>
        /// Domain discovery status
        /// </summary>
        public ManagedDomainStatus Status { get; set; }

        /// <summary>
        /// Optional reason of a 'Status' (if it is other than 'Success')
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? StatusReason { get; set; }
    }
}
