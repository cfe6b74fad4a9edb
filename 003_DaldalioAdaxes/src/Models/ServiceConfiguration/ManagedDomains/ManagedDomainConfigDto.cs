using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains
{
    /// <summary>
    /// Abstract polymorphic base: System.Text.Json writes and reads a type discriminator, so only
    /// the two registered subclasses round-trip.
    /// </summary>
    [SuppressMessage("Design", "CA1002: System.Collections.Generic.List<T> expose List parameters is Use Collection<T>, ReadOnlyCollection<T> or KeyedCollection<TKey, TItem> instead", Justification = "Compatibility is ok while using Newtonsoft.Json")]
    [JsonPolymorphic]
    [JsonDerivedType(typeof(OnPremiseDomainConfigDto), OnPremiseDomainConfigDto.TypeName)]
    [JsonDerivedType(typeof(EntraDomainConfigDto), EntraDomainConfigDto.TypeName)]
    public abstract class ManagedDomainConfigDto
    {
        /// <summary>
        /// Null for new ManagedDomain
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// Domain name, for example 'adatum.com'
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// User-friendly domain name, for example 'Adatum'
        /// </summary>
        public string? DisplayName { get; set; }
    }
}
