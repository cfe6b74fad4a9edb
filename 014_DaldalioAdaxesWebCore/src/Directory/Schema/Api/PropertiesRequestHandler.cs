/*
 * Answers MediatR schema queries: lists of directory attributes, as full property DTOs or as
 * display-name DTOs, and whether an attribute is required. The two listing queries share one path.
 * The filter fixes the directory types and optionally a set of object classes. With no classes,
 * every schema attribute is a candidate; with classes, the attributes each class may hold are
 * merged per directory. Every candidate must pass IsPropertyMatchFilter before a DTO is built.
 * Full property lists are then sorted through a weight-based comparer adapter. Host settings are
 * used only to drop unreadable object types when column-capable properties are requested.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api;

/// <summary>
/// One class is registered under all five handler interfaces, so MediatR sends each of the five
/// request types to the matching Handle overload here.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetPropertiesRequest, IList<PropertyDto>>))]
[ServiceRegistration(typeof(IRequestHandler<GetPropertiesByNameRequest, IList<PropertyDto>>))]
[ServiceRegistration(typeof(IRequestHandler<GetPropertyDisplayNamesRequest, IList<PropertyDisplayNameDto>>))]
[ServiceRegistration(typeof(IRequestHandler<GetPropertyDisplayNamesByNameRequest, IList<PropertyDisplayNameDto>>))]
[ServiceRegistration(typeof(IRequestHandler<IsPropertyRequiredRequest, bool>))]
public class PropertiesRequestHandler : 
  IRequestHandler<GetPropertiesRequest, IList<PropertyDto>>, 
  IRequestHandler<GetPropertiesByNameRequest, IList<PropertyDto>>,
  IRequestHandler<GetPropertyDisplayNamesRequest, IList<PropertyDisplayNameDto>>,
  IRequestHandler<GetPropertyDisplayNamesByNameRequest, IList<PropertyDisplayNameDto>>,
  IRequestHandler<IsPropertyRequiredRequest, bool>
{
    /// <summary>
    /// Source of every schema lookup: attributes, object classes, per-class attribute sets and
    /// display names.
    /// </summary>
    private readonly IDirectorySchemaOps schemaOps;
    /// <summary>
    /// Read only by the readability predicate that applies when the filter asks for column-capable
    /// properties.
    /// </summary>
    private readonly IHostAppOperationsSettings hostAppSettings;

    public PropertiesRequestHandler(IDirectorySchemaOps schemaOps, IHostAppOperationsSettings hostAppSettings)
    {
        this.schemaOps = schemaOps;
        this.hostAppSettings = hostAppSettings;
    }

    /// <summary>
    /// Returns the filtered attributes as sorted PropertyDto objects. Without object classes, each
    /// DTO is built for the requested directory types. With classes, each DTO's DirectoryType is
    /// rebuilt to list only the directories in which at least one requested class can hold that
    /// attribute.
    /// </summary>
    public Task<IList<PropertyDto>> Handle(GetPropertiesRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull<GetPropertiesRequest>(request, nameof(request));
        PropertiesFilterParamsDto filter = request.Filter;

        var properties = new List<PropertyDto>();

        // A missing filter, or a filter whose DirectoryType is None, means both on-premise and
        // Azure AD.
        DirectoryTypes directoryType = DirectoryTypes.OnPremise | DirectoryTypes.AzureAD;
        if (filter != null && filter.DirectoryType != DirectoryTypes.None)
        {
            directoryType = filter.DirectoryType;
        }

        // Null means no class restriction, so every schema attribute is tested. An empty list
        // means classes were asked for but none resolved or passed the readability check, so the
        // result is empty.
        IList<ObjectClass>? requestedObjectTypes = GetObjectClassForProperties(filter);
        if (requestedObjectTypes == null)
        {
            foreach (var attribute in schemaOps.GetAllAttributes())
            {
                if (!IsPropertyMatchFilter(attribute, filter))
                {
                    continue;
                }

                var propertyDto = PropertyDto.Create(attribute, directoryType,
                    schemaOps.GetAttributeDisplayName(attribute, GetAttributeDisplayNameOptions.None), false);

                properties.Add(propertyDto);
            }

            // The comparer receives the adapter, which reads name, display name and weight from
            // each DTO, along with a copy of the collected list.
            var comparer = new DirectoryPropertyComparer<PropertyDto>(new DirectoryPropertyComparerAdapter(),
                [.. properties]);

            properties.Sort(comparer);

            return Task.FromResult(properties as IList<PropertyDto>);
        }

        if (requestedObjectTypes.Count == 0)
        {
            return Task.FromResult(Array.Empty<PropertyDto>() as IList<PropertyDto>);
        }

        // Maps each attribute name already met to its DTO, or to null when it was rejected. A name
        // shared by several classes is therefore looked up and filtered only once. Keys ignore
        // case.
        Dictionary<string, PropertyDto?> availableProperties =
            new Dictionary<string, PropertyDto?>(StringComparer.OrdinalIgnoreCase);
        foreach (ObjectClass? objectClass in requestedObjectTypes)
        {
            // Classes that exist in none of the requested directories are skipped; for example, an
            // Azure-AD-only class when the request asks for OnPremise alone.
            if ((directoryType & objectClass.DirectoryType) == 0)
            {
                continue;
            }

            // The sets are fetched per directory, not merged at once, because AddDirectoryType
            // later needs to know which directory's set lists the attribute for this class.
            ISet<string>? azureADAttrs = null;
            if ((directoryType & DirectoryTypes.AzureAD) != 0)
            {
                azureADAttrs = schemaOps.GetObjectClassAttributes(objectClass.Name,
                      QueryAttributeOptions.IncludeSuperiors
                    | QueryAttributeOptions.RespectContentRule
                    | QueryAttributeOptions.GetRequiredAttributes
                    | QueryAttributeOptions.GetOptionalAttributes,
                    DirectoryTypes.AzureAD);
            }

            ISet<string>? onPremiseAttrs = null;
            if ((directoryType & DirectoryTypes.OnPremise) != 0)
            {
                onPremiseAttrs = schemaOps.GetObjectClassAttributes(objectClass.Name,
                      QueryAttributeOptions.IncludeSuperiors
                    | QueryAttributeOptions.RespectContentRule
                    | QueryAttributeOptions.GetRequiredAttributes
                    | QueryAttributeOptions.GetOptionalAttributes,
                    DirectoryTypes.OnPremise);
            }

            // Deduplicates names that appear in both directories, so each name is handled once per
            // class.
            ISet<string> mergedAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (azureADAttrs != null)
            {
                mergedAttributes.UnionWith(azureADAttrs);
            }

            if (onPremiseAttrs != null)
            {
                mergedAttributes.UnionWith(onPremiseAttrs);
            }

            foreach (string attrName in mergedAttributes)
            {
                // The name was already met under an earlier class, either built or rejected.
                if (availableProperties.TryGetValue(attrName, out PropertyDto? propertyDto))
                {
                    // An existing object type is already processed.
                    if (propertyDto is not null)
                    {
                        // Widens the existing DTO with this class's sets. For example, mail found
                        // in one class's Azure AD set and then in another class's on-premise set
                        // ends with AzureAD | OnPremise.
                        AddDirectoryType(propertyDto, azureADAttrs, onPremiseAttrs);
                    }

                    continue;
                }

                // New entry
                availableProperties.Add(attrName, null);

                // The null placeholder is stored before this lookup, so an attribute missing from
                // the schema, or failing the filter, stays rejected for every later class as well.
                var attribute = schemaOps.GetAttribute(attrName, true);
                if (attribute == null || !IsPropertyMatchFilter(attribute, filter))
                {
                    // skip attribute
                    continue;
                }

                AttributeDisplayName displayName =
                    schemaOps.GetAttributeDisplayName(attribute.Name, GetAttributeDisplayNameOptions.None);
                var dto = PropertyDto.Create(attribute, directoryType, displayName, false);
                dto.DirectoryType = DirectoryTypes.None; // None, all types are added later
                // Marks each directory whose set for the current class contains the attribute's
                // name; later classes add further directories through the branch above.
                AddDirectoryType(dto, azureADAttrs, onPremiseAttrs);
                // Replaces the display name set by Create with one agreed across all requested
                // classes, including classes skipped above because their directory type did not
                // match.
                dto.DisplayName = GetPropertyDisplayName(displayName, requestedObjectTypes, directoryType);

                properties.Add(dto);
                // Swaps the placeholder for the built DTO so later classes can widen its directory
                // type.
                availableProperties[attrName] = dto;
            }
        }

        var propertyComparer = new DirectoryPropertyComparer<PropertyDto>(new DirectoryPropertyComparerAdapter(),
            [.. properties]);

        properties.Sort(propertyComparer);

        return Task.FromResult(properties as IList<PropertyDto>);
    }

    /// <summary>
    /// A null request throws. Null or empty names give an empty list. Names not in the schema are
    /// dropped rather than failing the request. The output keeps request order, is not sorted, and
    /// every DTO is built for both directory types.
    /// </summary>
    public Task<IList<PropertyDto>> Handle(GetPropertiesByNameRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        if (request.Names is null || request.Names.Length == 0)
        {
            return Task.FromResult(Array.Empty<PropertyDto>() as IList<PropertyDto>);
        }

        var properties = new List<PropertyDto>(request.Names.Length);
        foreach (string name in request.Names)
        {
            AttributeType? attribute = schemaOps.GetAttribute(name, suppressNotFoundException: true);
            if (attribute is null)
            {
                // Unlike other request handlers, returns parts of the collection
                // instead of completely failing an entire request.
                continue;
            }

            var dto = PropertyDto.Create(attribute, DirectoryTypes.OnPremise | DirectoryTypes.AzureAD,
                schemaOps.GetAttributeDisplayName(attribute.Name, GetAttributeDisplayNameOptions.None), false);
            properties.Add(dto);
        }

        return Task.FromResult(properties as IList<PropertyDto>);
    }

    /// <summary>
    /// Uses the same selection rules as the GetPropertiesRequest handler but returns display-name
    /// DTOs, with no directory-type tracking and no sorting. With a class restriction, the order is
    /// whatever the hash set yields.
    /// </summary>
    public Task<IList<PropertyDisplayNameDto>> Handle(GetPropertyDisplayNamesRequest request,
        CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull<GetPropertyDisplayNamesRequest>(request, nameof(request));
        PropertiesFilterParamsDto filter = request.Filter;

        var properties = new List<PropertyDisplayNameDto>();

        DirectoryTypes directoryType = DirectoryTypes.OnPremise | DirectoryTypes.AzureAD;
        if (filter != null && filter.DirectoryType != DirectoryTypes.None)
        {
            directoryType = filter.DirectoryType;
        }

        IList<ObjectClass>? requestedObjectTypes = GetObjectClassForProperties(filter);
        if (requestedObjectTypes == null)
        {
            foreach (var attribute in schemaOps.GetAllAttributes())
            {
                if (!IsPropertyMatchFilter(attribute, filter))
                {
                    continue;
                }

                var propertyDto = CreatePropertyDisplayNameDto(attribute.Name, request.IgnoreFriendlyNames);
                properties.Add(propertyDto);
            }

            return Task.FromResult(properties as IList<PropertyDisplayNameDto>);
        }

        if (requestedObjectTypes.Count == 0)
        {
            return Task.FromResult(Array.Empty<PropertyDisplayNameDto>() as IList<PropertyDisplayNameDto>);
        }

        // Collect attributes from the requested object types.
        HashSet<string> availableNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Unlike the property handler, both directories' sets go into one name set here, since no
        // per-directory record is needed.
        foreach (ObjectClass? objectClass in requestedObjectTypes)
        {
            if ((directoryType & objectClass.DirectoryType) == 0)
            {
                continue;
            }

            if ((directoryType & DirectoryTypes.AzureAD) != 0)
            {
                availableNames.UnionWith(schemaOps.GetObjectClassAttributes(objectClass.Name,
                      QueryAttributeOptions.IncludeSuperiors
                    | QueryAttributeOptions.RespectContentRule
                    | QueryAttributeOptions.GetRequiredAttributes
                    | QueryAttributeOptions.GetOptionalAttributes,
                    DirectoryTypes.AzureAD));
            }

            if ((directoryType & DirectoryTypes.OnPremise) != 0)
            {
                availableNames.UnionWith(schemaOps.GetObjectClassAttributes(objectClass.Name,
                      QueryAttributeOptions.IncludeSuperiors
                    | QueryAttributeOptions.RespectContentRule
                    | QueryAttributeOptions.GetRequiredAttributes
                    | QueryAttributeOptions.GetOptionalAttributes,
                    DirectoryTypes.OnPremise));
            }
        }

        // Process the collected attributes.
        foreach (string attrName in availableNames)
        {
            // Each name arrives once, because the set ignores case; names the schema cannot
            // resolve, or that fail the filter, are skipped.
            var attribute = schemaOps.GetAttribute(attrName, true);
            if (attribute == null || !IsPropertyMatchFilter(attribute, filter))
            {
                // Skip attribute
                continue;
            }

            var dto = CreatePropertyDisplayNameDto(attribute.Name, request.IgnoreFriendlyNames);
            properties.Add(dto);
        }

        return Task.FromResult(properties as IList<PropertyDisplayNameDto>);
    }

    /// <summary>
    /// Builds one display-name DTO per requested name, in request order and keeping duplicates. The
    /// names are not first checked against the schema.
    /// </summary>
    public Task<IList<PropertyDisplayNameDto>> Handle(GetPropertyDisplayNamesByNameRequest request,
        CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        var result = new List<PropertyDisplayNameDto>(request.Names.Length);
        foreach (string name in request.Names)
        {
            var property = CreatePropertyDisplayNameDto(name, request.IgnoreFriendlyNames);
            result.Add(property);
        }

        return Task.FromResult(result as IList<PropertyDisplayNameDto>);
    }

    /// <summary>
    /// With no object types, the forAllTypes case checks the class "top" alone; otherwise the
    /// answer is true if any schema class lists the attribute as Required. With object types
    /// listed, null or empty names are skipped. Without forAllTypes, the first class requiring it
    /// returns true. With forAllTypes, any listed class that does not require it returns false.
    /// </summary>
    public Task<bool> Handle(IsPropertyRequiredRequest request, CancellationToken cancellationToken)
    {
        ExceptionHelper.ThrowIfNull<IsPropertyRequiredRequest>(request, nameof(request));

        string property = request.Property;
        string[]? objectTypes = request.ObjectTypes;
        bool forAllTypes = request.RequiredForAllTypes;
        bool required = false;

        if (objectTypes == null)
        {
            if (forAllTypes)
            {
                required = schemaOps.CanObjectClassContainAttribute("top",
                                                                    property,
                                                                    QueryAttributeOptions.GetRequiredAttributes
                                                                  | QueryAttributeOptions.IncludeSuperiors
                                                                  | QueryAttributeOptions.RespectContentRule
                                                                  | (QueryAttributeOptions)16,
                                                                    DirectoryTypes.AzureAD | DirectoryTypes.OnPremise);
            }
            else
            {
                // The loop does not stop at the first hit; the result is still true when any class
                // marks the attribute Required.
                foreach (ObjectClass? objectClass in schemaOps.GetAllObjectClasses())
                {
                    if (objectClass.IsInAttributes(property, AttributeRelationTypes.Required, null))
                    {
                        required = true;
                    }
                }
            }
            return Task.FromResult(required);
        }

        // Trace with forAllTypes and types user, group: user requires the attribute, so required
        // becomes true and the loop continues. If group does not, required resets to false and the
        // loop ends. If every entry is empty, the result stays false.
        foreach (string? objectType in objectTypes)
        {
            if (string.IsNullOrEmpty(objectType))
            {
                continue;
            }

            if (schemaOps.CanObjectClassContainAttribute(objectType, request.Property,
                    QueryAttributeOptions.GetRequiredAttributes | QueryAttributeOptions.IncludeSuperiors | QueryAttributeOptions.RespectContentRule
                    | (QueryAttributeOptions)16,
                    DirectoryTypes.AzureAD | DirectoryTypes.OnPremise))
            {
                required = true;
                if (forAllTypes)
                {
                    continue;
                }

                // Without forAllTypes, one requiring class is enough.
                break;
            }

            // Without forAllTypes, a class that does not require the attribute just moves the
            // search on to the next type.
            if (forAllTypes)
            {
                required = false;
                break;
            }
        }
        return Task.FromResult(required);
    }

    /// <summary>
    /// Picks the object classes that limit a listing, or returns null when nothing limits it.
    /// </summary>
    private IList<ObjectClass>? GetObjectClassForProperties(PropertiesFilterParamsDto? filter)
    {
        // Column requests are limited to readable classes, either among the listed names or, when
        // none are listed, across the whole schema.
        if (filter?.CanBeColumn == true)
        {
            if (!filter.ObjectTypes.IsNullOrEmpty())
            {
                return GetObjectTypes(filter.ObjectTypes, objectClass => hostAppSettings.IsObjectTypeReadable(objectClass.Name));
            }

            // Returns the object types that support specifying columns.
            return GetAllReadableObjectTypes();
        }

        // Without CanBeColumn, the listed class names are resolved with no readability check.
        if (filter != null && !filter.ObjectTypes.IsNullOrEmpty())
        {
            return GetObjectTypes(filter.ObjectTypes);
        }

        return null;
    }

    private IList<ObjectClass> GetAllReadableObjectTypes()
    {
        IList<ObjectClass> objectTypes = schemaOps.GetAllObjectClasses()
                                                  .Where(type => hostAppSettings.IsObjectTypeReadable(type.Name))
                                                  .ToArray();

        return objectTypes;
    }

    /// <summary>
    /// Resolves names in order and silently drops unknown ones, so the list can come back shorter
    /// or empty. With a null predicate, every resolved class is kept.
    /// </summary>
    private IList<ObjectClass> GetObjectTypes(IList<string> names,
        Func<ObjectClass, bool>? predicate = null)
    {
        var result = new List<ObjectClass>(names.Count);
        foreach (string typeName in names)
        {
            ObjectClass? type = schemaOps.GetObjectClass(typeName, suppressNotFoundException: true);
            if (type is not null && (predicate is null || predicate(type)))
            {
                result.Add(type);
            }
        }

        return result;
    }

    /// <summary>
    /// Sets attribute directory type specific for specified object type list.
    /// </summary>
    private static void AddDirectoryType(PropertyDto propertyDto, ISet<string>? azureADProperties, ISet<string>? onPremiseProperties)
    {
        // Flags are only OR-ed in and never cleared, so calls for successive classes build up the
        // full set.
        if (azureADProperties != null && azureADProperties.Contains(propertyDto.Name))
        {
            propertyDto.DirectoryType |= DirectoryTypes.AzureAD;
        }

        if (onPremiseProperties != null && onPremiseProperties.Contains(propertyDto.Name))
        {
            propertyDto.DirectoryType |= DirectoryTypes.OnPremise;
        }
    }

    /// <summary>
    /// Gets the display name for the property (as part of the list of attribute).
    /// </summary>
    /// <param name="displayName">Attribute display names object.</param>
    /// <param name="objectClasses">The object types list for which the properties list is being obtained.</param>
    /// <param name="directoryTypes">The directory types for which the attribute list is being obtained.</param>
    /// <returns>
    /// If the display name for the specified type of objects is not specified or
    /// it differs in different types of objects, then the default display name is returned.
    /// </returns>
    private string? GetPropertyDisplayName(AttributeDisplayName displayName, IList<ObjectClass> objectClasses,
        DirectoryTypes directoryTypes)
    {
        string? attrDisplayName = null;
        Daldalio.Adaxes.Directory.DirectoryType directoryType = Daldalio.Adaxes.Directory.DirectoryType.None;

        // Only an exact single directory selects a per-directory name; both flags together map to
        // None.
        if (directoryTypes == DirectoryTypes.OnPremise)
        {
            directoryType = Daldalio.Adaxes.Directory.DirectoryType.OnPremise;
        }
        else if (directoryTypes == DirectoryTypes.AzureAD)
        {
            directoryType = Daldalio.Adaxes.Directory.DirectoryType.AzureAD;
        }

        // Keeps the first non-null name met; any later name that differs, null included, ends the
        // loop and falls back to the default. Names before the first non-null one are passed over.
        // So classes giving null then "E-mail" yield "E-mail", but "E-mail" then null yields the
        // default.
        foreach (ObjectClass objectClass in objectClasses)
        {
            string? typeDisplayName = displayName.Get(objectClass.Name, directoryType);
            if (attrDisplayName is null)
            {
                attrDisplayName = typeDisplayName;
            }

            if (typeDisplayName != attrDisplayName)
            {
                attrDisplayName = null;
                break;
            }
        }

        // The class-independent, directory-independent name is the fallback when the classes
        // disagree or give no name.
        return attrDisplayName ?? displayName.Get(null, Daldalio.Adaxes.Directory.DirectoryType.None);
    }

    /// <summary>
    /// An attribute whose DirectoryType is None is rejected even with no filter. With a filter, the
    /// checks run in order and the first failing one rejects the attribute.
    /// </summary>
    private static bool IsPropertyMatchFilter(AttributeType attribute, PropertiesFilterParamsDto filter)
    {
        if (attribute.DirectoryType == DirectoryTypes.None)
        {
            return false;
        }

        // The options read below are those for the filter's DirectoryType, and only the two write
        // checks use them.
        if (filter != null)
        {
            // Get attributes allowed operations.
            AttributeTypeOptions options = attribute.GetOptionsFor(filter.DirectoryType);

            // Process exclude properties
            if (filter.PropertiesToExclude is { Count: > 0 }
             && filter.PropertiesToExclude.Contains(attribute.Name, StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }

            // Rejects only when the filter names directories and the attribute belongs to none of
            // them.
            if (filter.DirectoryType != DirectoryTypes.None
             && (filter.DirectoryType & attribute.DirectoryType) == DirectoryTypes.None)
            {
                return false;
            }

            if (filter.CanBeColumn && !attribute.CanBeColumn())
            {
                return false;
            }

            // Each capability check applies only when its flag is set in the filter, so unset
            // flags accept any attribute.
            if (filter.CanWriteOnCreate && (options & AttributeTypeOptions.CanWriteOnCreate) == 0)
            {
                return false;
            }

            if (filter.CanWrite && (options & AttributeTypeOptions.CanWrite) == 0)
            {
                return false;
            }

            if (filter.ExcludeAdaxesCustom && attribute.IsAdaxesCustom())
            {
                return false;
            }

            if (filter.ExcludeAdaxesCalculated && attribute.IsAdaxesCalculated())
            {
                return false;
            }

            // Process types to exclude.
            if (filter.TypesToExclude is { Count: > 0 }
             && IsPropertyTypeAllowed(filter.TypesToExclude, attribute.Syntax.GetValueType()))
            {
                // IsPropertyTypeAllowed is a plain membership test, so a hit here means the value
                // type is on the exclude list.
                return false;
            }

            // Process types to include.
            if (filter.TypesToInclude is { Count: > 0 }
             && !IsPropertyTypeAllowed(filter.TypesToInclude, attribute.Syntax.GetValueType()))
            {
                // A non-empty include list rejects every value type that it does not contain; a
                // null or empty list has no effect.
                return false;
            }
        }

        return true;
    }

    private static bool IsPropertyTypeAllowed(DirectoryPropertyTypeCollection requestAllowedPropertyTypes,
        DirectoryValueType valueType)
    {
        return requestAllowedPropertyTypes.Contains(valueType);
    }

    /// <summary>
    /// Setting ignoreFriendlyNames adds IgnoreFriendlyNames to the lookup options; the name need
    /// not exist in the schema before the lookup.
    /// </summary>
    private PropertyDisplayNameDto CreatePropertyDisplayNameDto(string property, bool ignoreFriendlyNames)
    {
        GetAttributeDisplayNameOptions options = GetAttributeDisplayNameOptions.None;
        if (ignoreFriendlyNames)
        {
            options |= GetAttributeDisplayNameOptions.IgnoreFriendlyNames;
        }

        AttributeDisplayName displayName = schemaOps.GetAttributeDisplayName(property, options);

        return displayName.ToDto();
    }

    private class DirectoryPropertyComparerAdapter : IDirectoryPropertyComparerAdapter<PropertyDto>
    {
        public string GetName(PropertyDto property)
        {
            return property.Name;
        }

        public string GetDisplayName(PropertyDto property)
        {
            return property.DisplayName;
        }

        /// <summary>
        /// Properties visible by default weigh 1, or 10 if they are Adaxes custom; all others weigh
        /// 20.
        /// </summary>
        public int GetWeight(PropertyDto property)
        {
            if ((property.Options & PropertyOptions.VisibleByDefault) != 0)
            {
                return (property.IsAdaxesCustom()) ? 10 : 1;
            }

            return 20;
        }
    }
}
