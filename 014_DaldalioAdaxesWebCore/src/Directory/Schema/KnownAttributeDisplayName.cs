/*
 * Resolves display names for a known attribute from an optional generic friendly name and an
 * optional map from object type to friendly name, falling back to the attribute's schema display
 * name. Get searches from most to least specific. GetAllSpecific lists every scoped name so a
 * client can repeat that lookup itself. Both go through the virtual GetTypeSpecificName and
 * GetGenericName, which here answer only for DirectoryType.None. A subclass adds per-directory
 * names by returning true from DirectoryTypeDependent and overriding those two methods.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema;

/// <summary>
/// Provides display name for an attribute which is present in Adaxes known attribute list.
/// </summary>
public class KnownAttributeDisplayName : AttributeDisplayName
{
    private readonly AttributeType attributeType;
    private readonly string? genericFriendlyName;
    /// <summary>
    /// Keyed by object type; GetValueOrDefault uses the dictionary's own key comparer, so case
    /// handling depends on how the caller built the map.
    /// </summary>
    private readonly IReadOnlyDictionary<string, string>? typeSpecificFriendlyNames;

    public KnownAttributeDisplayName(AttributeType attributeType, string? genericFriendlyName, IReadOnlyDictionary<string, string>? typeSpecificFriendlyNames)
    {
        this.attributeType = attributeType;
        this.genericFriendlyName = genericFriendlyName;
        this.typeSpecificFriendlyNames = typeSpecificFriendlyNames;
    }

    protected override string Name => attributeType.Name;

    /// <summary>
    /// While this is false, Get and GetAllSpecific never ask for a per-directory name, so the
    /// directoryType argument has no effect.
    /// </summary>
    protected virtual bool DirectoryTypeDependent => false;

    /// <summary>
    /// Lookup order is object type with directory, then object type alone, then the directory's
    /// generic name, then the plain generic name; the first non-null result wins. For example, with
    /// the map {user: Full name} and no generic friendly name, Get("user") gives Full name, while
    /// Get("group") falls through to the schema display name.
    /// </summary>
    public override string Get(string? objectType = null, DirectoryType directoryType = DirectoryType.None)
    {
        string? typeSpecificFriendlyName;
        if (objectType != null)
        {
            if (DirectoryTypeDependent && directoryType != DirectoryType.None)
            {
                typeSpecificFriendlyName = GetTypeSpecificName(objectType, directoryType);

                if (typeSpecificFriendlyName != null)
                    return typeSpecificFriendlyName;
            }

            typeSpecificFriendlyName = GetTypeSpecificName(objectType, DirectoryType.None);

            if (typeSpecificFriendlyName != null)
                return typeSpecificFriendlyName;
        }

        if (DirectoryTypeDependent && directoryType != DirectoryType.None)
        {
            var dtSpecificGenericName = GetGenericName(directoryType);
            if (dtSpecificGenericName != null)
                return dtSpecificGenericName;
        }

        return GetGenericName(DirectoryType.None)!;
    }

    /// <summary>
    /// In the directory-dependent branch, each mapped object type can yield up to three entries
    /// (on-premise, Azure AD, no directory), followed by the directory-level generic names. An
    /// entry is added only when an override returns a name. The method returns null when no source
    /// could contribute, but an empty array when the map exists and every lookup returns null.
    /// </summary>
    public override SpecificPropertyDisplayNameDto[]? GetAllSpecific()
    {
        if (DirectoryTypeDependent)
        {
            List<SpecificPropertyDisplayNameDto>? result = null;

            // The base GetGenericName returns null for any directory type other than None, so
            // these are non-null only through a subclass override.
            var adGeneric = GetGenericName(DirectoryType.OnPremise);
            var ocdGeneric = GetGenericName(DirectoryType.AzureAD);

            if (adGeneric != null || ocdGeneric != null || typeSpecificFriendlyNames != null)
            {
                result = new();

                if (typeSpecificFriendlyNames != null)
                {
                    foreach (var kvp in typeSpecificFriendlyNames)
                    {
                        TryAddSpecificName(result, kvp.Key, DirectoryType.OnPremise);
                        TryAddSpecificName(result, kvp.Key, DirectoryType.AzureAD);
                        TryAddSpecificName(result, kvp.Key, DirectoryType.None);
                    }
                }

                if (adGeneric != null)
                    result.Add(new SpecificPropertyDisplayNameDto
                    {
                        DisplayName = adGeneric,
                        AppliesTo = new PropertyDisplayNameScopeDto { DirectoryType = DirectoryType.OnPremise }
                    });

                if (ocdGeneric != null)
                    result.Add(new SpecificPropertyDisplayNameDto
                    {
                        DisplayName = ocdGeneric,
                        AppliesTo = new PropertyDisplayNameScopeDto { DirectoryType = DirectoryType.AzureAD }
                    });
            }

            return result?.ToArray();
        }
        else
        {
            // Without directory dependence, every entry is scoped by object type only: one per map
            // entry, in the map's enumeration order.
            SpecificPropertyDisplayNameDto[]? result = null;
            if (typeSpecificFriendlyNames != null)
            {
                result = new SpecificPropertyDisplayNameDto[typeSpecificFriendlyNames.Count];
                int i = 0;
                foreach (var kvp in typeSpecificFriendlyNames)
                {
                    // In this class, a call with DirectoryType.None returns the map value for this
                    // key.
                    var genericDisplayName = GetTypeSpecificName(kvp.Key, DirectoryType.None);
                    result[i++] = new SpecificPropertyDisplayNameDto
                    {
                        DisplayName = genericDisplayName,
                        AppliesTo = new PropertyDisplayNameScopeDto { ObjectType = kvp.Key }
                    };
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Only DirectoryType.None is answered here; other directory types return null, so Get falls
    /// back to the object-type lookup without a directory.
    /// </summary>
    protected virtual string? GetTypeSpecificName(string objectType, DirectoryType directoryType)
    {
        if (directoryType != DirectoryType.None)
            return null;

        if (typeSpecificFriendlyNames == null)
            return null;

        return typeSpecificFriendlyNames.GetValueOrDefault(objectType);
    }

    /// <summary>
    /// Prefers the configured friendly name and falls back to the schema's DisplayName; any other
    /// directory type returns null.
    /// </summary>
    protected virtual string? GetGenericName(DirectoryType directoryType)
    {
        if (directoryType != DirectoryType.None)
            return null;
        return genericFriendlyName ?? attributeType.DisplayName;
    }

    /// <summary>
    /// Adds the entry only when the scoped lookup finds a name, so a scope without a name leaves no
    /// placeholder in the list.
    /// </summary>
    private void TryAddSpecificName(List<SpecificPropertyDisplayNameDto> list, string objectType, DirectoryType directoryType)
    {
        var name = TryCreateSpecificName(objectType, directoryType);

        if (name is not null)
        {
            list.Add(name);
        }
    }

    /// <summary>
    /// Builds an entry scoped by both object type and directory type; with None, DirectoryType
    /// holds its default value and is omitted from JSON.
    /// </summary>
    private SpecificPropertyDisplayNameDto? TryCreateSpecificName(string objectType, DirectoryType directoryType)
    {
        var displayName = GetTypeSpecificName(objectType, directoryType);

        if (displayName is not null)
        {
            return new SpecificPropertyDisplayNameDto
            {
                AppliesTo = new PropertyDisplayNameScopeDto
                {
                    ObjectType = objectType,
                    DirectoryType = directoryType
                },
                DisplayName = displayName
            };
        }

        return null;
    }
}
