/*
 * Serves read-only directory schema data over Web API: object classes with their properties,
 * descriptions of single attributes, and attribute aliases. Each schema action builds a new nested
 * DirectorySchemaDtoCreator around the injected IDirectorySchemaOps. That creator resolves object
 * classes, collects each class's attributes for DirADsi and for DirLdap, and flattens them into
 * one shared property list that per-type entries reference by index. The aliases action calls
 * IAttributeAliasesProvider directly. Two private helpers build a quoted ETag from the schema hash
 * combined with a restrictor state hash, and check it against If-None-Match.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Criteria;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Daldalio.Adaxes.Web.Common.Configuration.Provider;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers.Schema
{
    public class DirectorySchemaController : ApiController
    {
        private readonly IDirectorySchemaOps schemaOps;
        private readonly IWebUIConfigurationProvider configurationProvider;
        private readonly IConfigurationRestrictorProvider configurationRestrictorProvider;
        private readonly IAttributeAliasesProvider attributeAliasesProvider;

        /// <summary>
        /// All four dependencies are checked up front, so a missing one fails when the controller
        /// is constructed rather than inside an action.
        /// </summary>
        public DirectorySchemaController(
            IDirectorySchemaOps schemaOps,
            IWebUIConfigurationProvider configurationProvider,
            IConfigurationRestrictorProvider configurationRestrictorProvider,
            IAttributeAliasesProvider attributeAliasesProvider)
        {
            if (schemaOps == null)
            {
                throw new ArgumentNullException(nameof(schemaOps));
            }

            if (configurationProvider == null)
            {
                throw new ArgumentNullException(nameof(configurationProvider));
            }

            if (configurationRestrictorProvider == null)
            {
                throw new ArgumentNullException(nameof(configurationRestrictorProvider));
            }

            if (attributeAliasesProvider == null)
            {
                throw new ArgumentNullException(nameof(attributeAliasesProvider));
            }

            this.schemaOps = schemaOps;
            this.configurationProvider = configurationProvider;
            this.configurationRestrictorProvider = configurationRestrictorProvider;
            this.attributeAliasesProvider = attributeAliasesProvider;
        }

        /// <summary>
        /// Action objectTypes; objectClasses and options bind from the query string. Only the
        /// Properties bit of options is tested. When that bit is clear, each object type comes back
        /// with an empty Properties list and the shared property list stays empty.
        /// </summary>
        [HttpGet]
        [ActionName("objectTypes")]
        public HttpResponseMessage GetSchemaByObjectClasses(
            [FromUri]
            string[] objectClasses,
            [FromUri]
            GetDirectorySchemaObjectClassesOptions options)
        {
            DirectorySchemaDtoCreator dtoCreator = new DirectorySchemaDtoCreator(schemaOps);
            DirectorySchemaDto dto;
            bool readProperties = (options & GetDirectorySchemaObjectClassesOptions.Properties) != 0;
            // A missing or empty array is passed on as null, which GetObjectTypesMap reads as all
            // structural classes rather than no classes.
            if (objectClasses == null || objectClasses.Length == 0)
            {
                dto = dtoCreator.Create(null, readProperties);
            }
            else
            {
                dto = dtoCreator.Create(objectClasses, readProperties);
            }

            return Request.CreateResponse(HttpStatusCode.OK, dto);
        }

        [HttpGet]
        [ActionName("properties")]
        public IList<DirectorySchemaPropertyDto> GetProperties([FromUri]CommaSeparatedStringCollection propertyNames = null)
        {
            DirectorySchemaDtoCreator dtoCreator = new DirectorySchemaDtoCreator(schemaOps);
            if (propertyNames == null || propertyNames.Count == 0)
            {
                return dtoCreator.GetProperties(null);
            }

            return dtoCreator.GetProperties(propertyNames.ToArray());
        }

        [HttpGet]
        [ActionName("aliases")]
        public IList<AttributeAlias> GetSchemaAliases()
        {
            return this.attributeAliasesProvider.GetAliasesAttributes();
        }

        /// <summary>
        /// True when any If-None-Match tag equals the current ETag, compared ordinal and ignoring
        /// case. EntityTagHeaderValue.Tag keeps its surrounding quotes, so CalculateETag quotes its
        /// value to match that format.
        /// </summary>
        private bool IsNotModified(string currentETag)
        {
            return Request.Headers.IfNoneMatch
                .Any(x => StringComparer.OrdinalIgnoreCase.Equals(currentETag, x.Tag));
        }

        private string CalculateETag(IConfigurationRestrictor configurationRestrictor)
        {
            // XOR merges the schema hash with the restrictor's state hash, so a change in either
            // one changes the tag; e.g. 12 ^ 5 = 9. The invariant culture keeps the digits and
            // minus sign the same on any server locale.
            long etagHash = this.schemaOps.CalculateHash();
            etagHash ^= configurationRestrictor.SchemaRestrictor.CalculateStateHash();
            return "\"" + etagHash.ToString(CultureInfo.InvariantCulture) + "\"";
        }

        /// <summary>
        /// Builds schema DTOs from IDirectorySchemaOps and holds no state besides that reference.
        /// </summary>
        private class DirectorySchemaDtoCreator
        {
            private readonly IDirectorySchemaOps schemaOps;

            public DirectorySchemaDtoCreator(IDirectorySchemaOps schemaOps)
            {
                this.schemaOps = schemaOps;
            }

            /// <summary>
            /// Restricted variant: only object types and properties allowed by the SchemaRestrictor
            /// are included, and properties are always loaded. Passing a non-null allowed list also
            /// turns on the final pass, which adds allowed properties that are found on no type.
            /// </summary>
            public DirectorySchemaDto Create(IConfigurationRestrictor configurationRestrictor)
            {
                var restrictedObjectTypeNames = configurationRestrictor.SchemaRestrictor.GetAllowedObjectTypes();
                var objectClassMap = GetObjectTypesMap(restrictedObjectTypeNames);
                return LoadSchemaForObjectClasses(objectClassMap, configurationRestrictor.SchemaRestrictor.GetAllowedProperties(), true);
            }

            /// <summary>
            /// Unrestricted variant: null objectClasses means all structural classes, and no
            /// property filter is applied.
            /// </summary>
            public DirectorySchemaDto Create(string[] objectClasses, bool includeProperties)
            {
                var objectClassMap = GetObjectTypesMap(objectClasses);
                return LoadSchemaForObjectClasses(objectClassMap, null, includeProperties);
            }

            /// <summary>
            /// Null means every attribute. Otherwise each non-empty name is looked up, and names
            /// the schema does not resolve are dropped; e.g. cn, an empty string and an unknown
            /// name yield at most one entry. Output order follows the input, and a repeated name
            /// produces a repeated entry.
            /// </summary>
            public IList<DirectorySchemaPropertyDto> GetProperties(string[] propertyNames)
            {
                IList<DirectorySchemaPropertyDto> result;
                if (propertyNames == null)
                {
                    var attributes = this.schemaOps.GetAllAttributes();
                    result = new List<DirectorySchemaPropertyDto>(attributes.Count);
                    foreach (var attribute in attributes)
                    {
                        result.Add(CreateSchemaProperty(attribute));
                    }
                }
                else
                {
                    result = new List<DirectorySchemaPropertyDto>(propertyNames.Length);
                    foreach (var propertyName in propertyNames)
                    {
                        if (!string.IsNullOrEmpty(propertyName))
                        {
                            AttributeType attribute = this.schemaOps.GetAttribute(propertyName, true);
                            if (attribute != null)
                            {
                                result.Add(CreateSchemaProperty(attribute));
                            }
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Passes null as the second argument to GetAttributeFriendlyName, whereas the per-type
            /// lookup passes the class name. The result becomes the shared DisplayName, and Create
            /// falls back to attribute.DisplayName when it is null.
            /// </summary>
            private DirectorySchemaPropertyDto CreateSchemaProperty(AttributeType attribute)
            {
                var friendlyName = this.schemaOps.GetAttributeFriendlyName(attribute.Name, null);
                return DirectorySchemaPropertyDto.Create(attribute, friendlyName);
            }

            /// <summary>
            /// Virtual criteria properties have no AttributeType, so fields are copied from the
            /// definition. The definition has a single MultiValued flag, so it is set in both the
            /// Azure AD and the on-premise option sets.
            /// </summary>
            private static DirectorySchemaPropertyDto CreateSchemaProperty(CriteriaVirtualPropertyDef propertyDef)
            {
                var result = new DirectorySchemaPropertyDto
                {
                    Name = propertyDef.Name,
                    DirectoryType = propertyDef.DirectoryType,
                    DisplayName = propertyDef.GetDisplayName(null),
                    Syntax = propertyDef.Syntax,
                    PropertyType = propertyDef.Syntax.GetValueType()
                };

                if (propertyDef.MultiValued)
                {
                    result.OptionsOnPremise |= DirectorySchemaPropertyOptions.MultiValued;
                    result.OptionsAzureAD |= DirectorySchemaPropertyOptions.MultiValued;
                }

                return result;
            }

            /// <summary>
            /// Core builder. properties is one de-duplicated list shared by all types, and each
            /// type's Properties holds entries whose Index points into it. propertyIndexesMap maps
            /// a name to its index, so an attribute used by several classes is described once; e.g.
            /// mail on user and on contact sits at index 0 and is referenced twice.
            /// loadedPropertyNames records each name placed on some type, so the final pass can add
            /// allowed properties that were found on none.
            /// </summary>
            private DirectorySchemaDto LoadSchemaForObjectClasses(Dictionary<string, ObjectClass> objectClassesMap, string[] allowedProperties, bool includeProperties)
            {
                List<DirectorySchemaObjectTypeDto> objectTypes = new List<DirectorySchemaObjectTypeDto>(objectClassesMap.Count);
                List<DirectorySchemaPropertyDto> properties = new List<DirectorySchemaPropertyDto>();
                HashSet<string> allowedPropertiesSet = null;
                // Null allowedProperties means no filter. A non-null but empty array filters out
                // every attribute and virtual property.
                if (allowedProperties != null)
                {
                    allowedPropertiesSet = new HashSet<string>(allowedProperties, StringComparer.OrdinalIgnoreCase);
                }

                HashSet<string> loadedPropertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, int> propertyIndexesMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, ObjectClass> pair in objectClassesMap)
                {
                    var objectType = DirectorySchemaObjectTypeDto.Create(pair.Value);
                    objectTypes.Add(objectType);

                    if (includeProperties)
                    {
                        // Runs four queries per class. The Required sets use MandatoryOnly, and
                        // the Available sets add IncludeOptional to the same flags. Each pair runs
                        // for DirADsi and for DirLdap, so later steps can flag requirement and
                        // availability per directory.
                        var onPremiseRequired = this.schemaOps.GetObjectClassAttributes(pair.Value.Name, QueryAttributeOptions.IncludeDerivedTypes | QueryAttributeOptions.MandatoryOnly | QueryAttributeOptions.IncludeMultiValued, DirectoryTypes.DirADsi);
                        var onPremiseAvailable = this.schemaOps.GetObjectClassAttributes(pair.Value.Name, QueryAttributeOptions.IncludeDerivedTypes | QueryAttributeOptions.MandatoryOnly | QueryAttributeOptions.IncludeOptional | QueryAttributeOptions.IncludeMultiValued, DirectoryTypes.DirADsi);

                        var azureADRequired = this.schemaOps.GetObjectClassAttributes(pair.Value.Name, QueryAttributeOptions.IncludeDerivedTypes | QueryAttributeOptions.MandatoryOnly | QueryAttributeOptions.IncludeMultiValued, DirectoryTypes.DirLdap);
                        var azureADAvailable = this.schemaOps.GetObjectClassAttributes(pair.Value.Name, QueryAttributeOptions.IncludeDerivedTypes | QueryAttributeOptions.MandatoryOnly | QueryAttributeOptions.IncludeOptional | QueryAttributeOptions.IncludeMultiValued, DirectoryTypes.DirLdap);

                        IEnumerable<string> allAttributes;
                        // When one directory reports nothing, the other directory's set is used as
                        // is. Otherwise MergeAttributes yields the union without duplicates, with
                        // the DirADsi names first.
                        if (onPremiseAvailable.Count == 0)
                        {
                            allAttributes = azureADAvailable;
                        }
                        else if (azureADAvailable.Count == 0)
                        {
                            allAttributes = onPremiseAvailable;
                        }
                        else
                        {
                            allAttributes = MergeAttributes(onPremiseAvailable, azureADAvailable);
                        }

                        foreach (string attributeName in allAttributes)
                        {
                            if (allowedPropertiesSet == null || allowedPropertiesSet.Contains(attributeName))
                            {
                                // Names the schema cannot resolve are skipped, so they are neither
                                // listed nor marked as loaded; the final pass can then still add
                                // them when they are allowed.
                                AttributeType attribute = this.schemaOps.GetAttribute(attributeName, true);
                                if (attribute != null)
                                {
                                    loadedPropertyNames.Add(attributeName);
                                    DirectorySchemaPropertyDto propertyDto;
                                    int attributeIndex;
                                    // The key is attribute.Name, the schema's own spelling, rather
                                    // than the queried name, so every class that carries the
                                    // attribute maps to one shared entry.
                                    if (!propertyIndexesMap.TryGetValue(attribute.Name, out attributeIndex))
                                    {
                                        propertyDto = CreateSchemaProperty(attribute);
                                        properties.Add(propertyDto);
                                        attributeIndex = properties.Count - 1;
                                        propertyIndexesMap.Add(attribute.Name, attributeIndex);
                                    }
                                    else
                                    {
                                        propertyDto = properties[attributeIndex];
                                    }

                                    // The per-type friendly name is kept only when it differs from
                                    // the shared DisplayName. E.g. shared E-mail with per-type
                                    // E-mail gives null, while per-type Contact e-mail is kept.
                                    string friendlyName = this.schemaOps.GetAttributeFriendlyName(attribute.Name, pair.Key);
                                    if (friendlyName != null && friendlyName.Equals(propertyDto.DisplayName, StringComparison.Ordinal))
                                    {
                                        friendlyName = null;
                                    }

                                    DirectorySchemaPropertyForTypeDto propertyForTypeDto = new DirectorySchemaPropertyForTypeDto
                                    {
                                        Index = attributeIndex,
                                        DisplayName = friendlyName,
                                    };

                                    // for all properties from ObjectTypes getValues we want to know if they
                                    // are mandatory or not ( in Azure AD and Onpremise ) ( mandatory = required )
                                    if (onPremiseRequired.Contains(attributeName))
                                    {
                                        propertyForTypeDto.Options |= DirectorySchemaPropertyForTypeOptions.RequiredOnPremises;
                                    }

                                    if (azureADRequired.Contains(attributeName))
                                    {
                                        propertyForTypeDto.Options |= DirectorySchemaPropertyForTypeOptions.RequiredAzureAD;
                                    }

                                    // IsRdn is set when the class's RdnAttribute matches the
                                    // attribute name, ignoring case.
                                    if (StringComparer.OrdinalIgnoreCase.Equals(pair.Value.RdnAttribute, attribute.Name))
                                    {
                                        propertyForTypeDto.Options |= DirectorySchemaPropertyForTypeOptions.IsRdn;
                                    }

                                    // DirectoryType gets one flag for each directory whose
                                    // Available set contains the name, so an attribute found in
                                    // both sets gets DirADsi | DirLdap.
                                    if (onPremiseAvailable.Contains(attributeName))
                                    {
                                        propertyForTypeDto.DirectoryType |= DirectoryTypes.DirADsi;
                                    }

                                    if (azureADAvailable.Contains(attributeName))
                                    {
                                        propertyForTypeDto.DirectoryType |= DirectoryTypes.DirLdap;
                                    }

                                    objectType.Properties.Add(propertyForTypeDto);
                                }
                            }
                        }

                        // Virtual criteria attributes follow the real ones for each type. They
                        // pass through the same allowed-property filter and through
                        // CanBeInObjectType for this type's name. They share properties and
                        // propertyIndexesMap with real attributes, so a name already indexed
                        // reuses that entry.
                        foreach (var virtualAttribute in CriteriaSchema.AllVirtualAttributes)
                        {
                            if (CriteriaSchema.TryGetVirtualProperty(virtualAttribute, out CriteriaVirtualPropertyDef propertyDef))
                            {
                                if (allowedPropertiesSet == null || allowedPropertiesSet.Contains(virtualAttribute))
                                {
                                    if (propertyDef.CanBeInObjectType(objectType.Name))
                                    {
                                        loadedPropertyNames.Add(propertyDef.Name);

                                        DirectorySchemaPropertyDto propertyDto;
                                        int attributeIndex;
                                        if (!propertyIndexesMap.TryGetValue(propertyDef.Name, out attributeIndex))
                                        {
                                            propertyDto = CreateSchemaProperty(propertyDef);
                                            properties.Add(propertyDto);
                                            attributeIndex = properties.Count - 1;
                                            propertyIndexesMap.Add(propertyDef.Name, attributeIndex);
                                        }
                                        else
                                        {
                                            propertyDto = properties[attributeIndex];
                                        }

                                        var friendlyName = propertyDef.GetDisplayName(objectType.Name);
                                        if (friendlyName.Equals(propertyDto.DisplayName, StringComparison.Ordinal))
                                        {
                                            friendlyName = null;
                                        }

                                        // Available directories are the intersection of the type's
                                        // flags and the definition's flags; e.g. a type with
                                        // DirADsi | DirLdap and a definition with DirADsi gives
                                        // DirADsi. No Options flags are set for virtual
                                        // properties.
                                        var propertyForTypeDto = new DirectorySchemaPropertyForTypeDto
                                        {
                                            Index = attributeIndex,
                                            DisplayName = friendlyName,
                                            DirectoryType = objectType.DirectoryType & propertyDef.DirectoryType,
                                        };

                                        objectType.Properties.Add(propertyForTypeDto);
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs only when a restrictor list was given and properties were requested.
                // Allowed names that were placed on no type are still described: from a virtual
                // definition if one exists, otherwise as a placeholder. These entries are not
                // referenced by any type.
                if (includeProperties && allowedProperties != null)
                {
                    // for properties from allowedProperties list that are not in objectTypes we want to fetch them separately
                    foreach (var allowedProperty in allowedProperties)
                    {
                        if (!loadedPropertyNames.Contains(allowedProperty))
                        {
                            if (CriteriaSchema.TryGetVirtualProperty(allowedProperty, out CriteriaVirtualPropertyDef propertyDef))
                            {
                                properties.Add(CreateSchemaProperty(propertyDef));
                            }
                            else
                            {
                                properties.Add(CreateFakeSchemaProperty(allowedProperty));
                            }
                        }
                    }
                }

                return new DirectorySchemaDto(properties, objectTypes);
            }

            /// <summary>
            /// Lazy, order-preserving union: all onPremise names come first, then the DirLdap names
            /// not already present. E.g. {cn, mail} and {mail, title} yield cn, mail, title.
            /// Membership is checked with the first set's own comparer.
            /// </summary>
            private static IEnumerable<string> MergeAttributes(ISet<string> onPremiseAttributes, ISet<string> azureADAttributes)
            {
                foreach (var orAttribute in onPremiseAttributes)
                {
                    yield return orAttribute;
                }

                foreach (var adAttribute in azureADAttributes)
                {
                    if (!onPremiseAttributes.Contains(adAttribute))
                    {
                        yield return adAttribute;
                    }
                }
            }

            /// <summary>
            /// These structural classes are left out only when all classes are listed; requesting
            /// one by name still returns it.
            /// </summary>
            private static readonly HashSet<string> ignoredObjectClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "adm-SystemMailbox",
            };

            /// <summary>
            /// Returns a case-insensitive map from canonical class name to ObjectClass. With
            /// explicit names, empty entries, entries that repeat the requested text ignoring case,
            /// and unresolved names are skipped. The map's key is objectClass.Name, not the
            /// requested text.
            /// </summary>
            private Dictionary<string, ObjectClass> GetObjectTypesMap(string[] names)
            {
                Dictionary<string, ObjectClass> dictionary;
                if (names != null)
                {
                    dictionary = new Dictionary<string, ObjectClass>(names.Length, StringComparer.OrdinalIgnoreCase);
                    foreach (string item in names)
                    {
                        if (!string.IsNullOrEmpty(item) && !dictionary.ContainsKey(item))
                        {
                            ObjectClass objectClass = this.schemaOps.GetObjectClass(item, true);
                            if (objectClass != null)
                            {
                                dictionary.Add(objectClass.Name, objectClass);
                            }
                        }
                    }
                }
                else
                {
                    // With no names, the map takes each structural class except those in the
                    // ignored list and those whose Oid contains the fixed prefix string. When two
                    // classes share a name, the first one seen is kept.
                    IReadOnlyList<ObjectClass> allObjectClasses = this.schemaOps.GetAllObjectClasses();
                    dictionary = new Dictionary<string, ObjectClass>(allObjectClasses.Count, StringComparer.OrdinalIgnoreCase);
                    foreach (ObjectClass objectClass2 in allObjectClasses)
                    {
                        if (objectClass2.Kind == ObjectClassKind.Structural
                            && !ignoredObjectClasses.Contains(objectClass2.Name))
                        {
                            if (
                                !objectClass2.Oid.Contains("1.3.6.1.4.1.15741.2.2")
                                && !dictionary.ContainsKey(objectClass2.Name)
                                )
                            {
                                dictionary.Add(objectClass2.Name, objectClass2);
                            }
                        }
                    }
                }
                return dictionary;
            }

            /// <summary>
            /// Describes an allowed name that is neither a loaded attribute nor a virtual property.
            /// The display name comes from GetAttributeDisplayName, the syntax is Undefined and the
            /// value type is String; ranges, options and DirectoryType keep their defaults.
            /// </summary>
            private DirectorySchemaPropertyDto CreateFakeSchemaProperty(string property)
            {
                string displayName = this.schemaOps.GetAttributeDisplayName(property, null);
                return new DirectorySchemaPropertyDto()
                {
                    Name = property,
                    DisplayName = displayName,
                    Syntax = SyntaxType.Undefined,
                    PropertyType = DirectoryValueType.String
                };
            }
        }
    }
}
