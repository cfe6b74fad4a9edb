/*
 * Adds a directory-specific suffix to the names KnownAttributeDisplayName provides.
 * addSuffixPredicate decides for each directory type: null means no name for that scope, true
 * appends the suffix, and false keeps the plain name. Both overrides look up the base name with
 * DirectoryType.None, so only the suffix differs between directories.
 */
#nullable enable

using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    /// <summary>
    /// Provides attribute display name with suffix depending on directory type.
    /// </summary>
    public class SuffixAttributeDisplayName : KnownAttributeDisplayName
    {
        public const string SuffixActiveDirectory = " (Active Directory)";
        public const string SuffixEntraId = " (Entra ID)";

        private readonly string suffix;
        private readonly Func<DirectoryType, bool?> addSuffixPredicate;

        public SuffixAttributeDisplayName(AttributeType attributeType, string? genericFriendlyName,
            IReadOnlyDictionary<string, string>? typeSpecificFriendlyNames, string suffix,
            Func<DirectoryType, bool?> addSuffixPredicate) : base(attributeType, genericFriendlyName,
            typeSpecificFriendlyNames)
        {
            this.suffix = suffix;
            this.addSuffixPredicate = addSuffixPredicate;
        }

        protected override bool DirectoryTypeDependent => true;

        protected override string? GetTypeSpecificName(string objectType, DirectoryType directoryType)
        {
            // For example, take the map {user: Manager}, suffix " (Entra ID)", and a predicate
            // giving true for AzureAD, false for None and null for OnPremise. Get("user", AzureAD)
            // yields "Manager (Entra ID)". Get("user", OnPremise) gets null here and then falls
            // back to the None lookup, which gives "Manager".
            var suffixPredicateResult = addSuffixPredicate(directoryType);

            if (suffixPredicateResult is null)
                return null;

            var name = base.GetTypeSpecificName(objectType, DirectoryType.None);

            if (name is null)
                return null;
            
            return suffixPredicateResult is true ? name + suffix : name;
        }

        protected override string? GetGenericName(DirectoryType directoryType)
        {
            var suffixPredicateResult = addSuffixPredicate(directoryType);
            
            if (suffixPredicateResult is null)
                return null;
            
            var name = base.GetGenericName(DirectoryType.None);
            
            return suffixPredicateResult is true ? name + suffix : name;
        }
    }
}
