/*
 * Immutable record of an Azure tenant: the constructor assigns every value once and the get-only
 * properties expose them. The Domains array is kept by reference, so the caller's array and this
 * object share the same elements.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi.Scripting
{
    public class AzureTenantInfo
    {
        public Guid Id { get; }

        public string Name { get; }

        public AzureNationalCloud NationalCloud { get; }

        public string[] Domains { get; }

        public string InitialDomain { get; }

        public string AuthApplicationId { get; }

        public AzureTenantInfo(
            Guid id, string name, AzureNationalCloud nationalCloud,
            string[] domains, string initialDomain, string authApplicationId)
        {
            Id = id;
            Name = name;
            NationalCloud = nationalCloud;
            Domains = domains;
            InitialDomain = initialDomain;
            AuthApplicationId = authApplicationId;
        }
    }
}
