/*
 * Serves directory schema data over Web API: the object classes a caller may see, the properties
 * of each, global property definitions and attribute aliases. An inner SchemaCreator reads classes
 * and properties from the service's schema and builds a Schema, where each class lists per-class
 * entries that point by index into one shared, deduplicated property list. The restricted action
 * scopes the result to a configuration's restrictor and supports conditional GET through an ETag
 * built from the schema change counter, the restrictor state and a format version. SchemaProperty
 * turns raw attribute flags into option flags such as read-only and multi-valued.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Adsi;
    using Configuration;
    using Configuration.Provider;
    using Configuration.Restrictors;
    using Core;
    using Utils;
    using Interop.Adsi.PersistentObjects;
    using Interop.Adsi.Schema;

    /// <summary>
    /// Result shape returned to clients: ObjectTypes refer to entries of Properties by position, so
    /// the two lists must stay in step and Properties must not be reordered after building.
    /// </summary>
    public class Schema
    {
        private IList<SchemaProperty> properties;
        private IList<SchemaObjectType> objectTypes;

        public Schema(IList<SchemaProperty> properties, IList<SchemaObjectType> objectTypes)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            if (objectTypes == null)
            {
                throw new ArgumentNullException("objectTypes");
            }

            this.properties = properties;
            this.objectTypes = objectTypes;
        }

        public IList<SchemaProperty> Properties
        {
            get
            {
                return properties;
            }
        }

        public IList<SchemaObjectType> ObjectTypes
        {
            get
            {
                return objectTypes;
            }
        }
    }

    /// <summary>
    /// Each action builds a fresh SchemaCreator; only the restricted action uses the configuration
    /// and restrictor providers, and only GetSchemaAliases uses the alias provider.
    /// </summary>
    public class DirectorySchemaController : ApiController
    {
        private IAdaxesService adaxesService;
        private IDirectorySchemaUtils schemaUtils;
        private IWebUIConfigurationProvider configurationProvider;
        private IConfigurationRestrictorProvider configurationRestrictorProvider;
        private IAttributeAliasesProvider attributeAliasesProvider;
        /// <summary>
        /// Mixed into the ETag, so changing it makes every cached schema stale even when the
        /// directory schema and restrictions did not change.
        /// </summary>
        private const int SchemaVersion = 2;

        public DirectorySchemaController(
            IAdaxesService adaxesService,
            IDirectorySchemaUtils schemaUtils,
            IWebUIConfigurationProvider configurationProvider,
            IConfigurationRestrictorProvider configurationRestrictorProvider,
            IAttributeAliasesProvider attributeAliasesProvider)
        {
            // All five dependencies are required and checked at construction.
            if (adaxesService == null)
            {
                throw new ArgumentNullException("adaxesService");
            }

            if (schemaUtils == null)
            {
                throw new ArgumentNullException("schemaUtils");
            }

            if (configurationProvider == null)
            {
                throw new ArgumentNullException("configurationProvider");
            }

            if (configurationRestrictorProvider == null)
            {
                throw new ArgumentNullException("configurationRestrictorProvider");
            }

            if (attributeAliasesProvider == null)
            {
                throw new ArgumentNullException("attributeAliasesProvider");
            }

            this.adaxesService = adaxesService;
            this.schemaUtils = schemaUtils;
            this.configurationProvider = configurationProvider;
            this.configurationRestrictorProvider = configurationRestrictorProvider;
            this.attributeAliasesProvider = attributeAliasesProvider;
        }

        [HttpGet]
        [ActionName("restricted")]
        public async Task<HttpResponseMessage> GetSchemaByConfiguration(string configurationName)
        {
            WebUIConfiguration configuration = await this.configurationProvider.GetConfigurationAsync(configurationName, checkUpdates: false);

            // An unknown configuration name does not fail: Guid.Empty is passed to the restrictor
            // provider instead.
            Guid configurationIdSafe = configuration != null ? configuration.ConfigurationId : Guid.Empty;

            IConfigurationRestrictor configurationRestrictor = this.configurationRestrictorProvider.GetRestrictor(configurationIdSafe);

            // The ETag is computed before any schema is built, so a matching If-None-Match answers
            // 304 without reading classes and properties.
            string etag = this.CalculateETag(configurationRestrictor);
            if (this.IsNotModified(etag))
            {
                return Request.CreateResponse(HttpStatusCode.NotModified);
            }

            Schema schema = new SchemaCreator(this.adaxesService, this.schemaUtils).Create(configurationRestrictor);

            var response = Request.CreateResponse(HttpStatusCode.OK, schema);
            // The same ETag goes on the 200 response so the client can send it back next time.
            response.Headers.ETag = new EntityTagHeaderValue(etag);
            return response;
        }

        [HttpGet]
        [ActionName("objectTypes")]
        public HttpResponseMessage GetSchemaByObjectClasses([FromUri] string[] objectClasses, [FromUri] GetDirectorySchemaObjectClassesOptions options)
        {
            SchemaCreator factory = new SchemaCreator(this.adaxesService, this.schemaUtils);

            Schema schema;
            // Properties are only collected when the Properties flag is set in options; otherwise
            // each type comes back with an empty property list.
            bool includeProperties = (options & GetDirectorySchemaObjectClassesOptions.Properties) != 0;
            // An empty class list is treated like none, which selects every concrete class rather
            // than nothing.
            if (objectClasses == null || objectClasses.Length == 0)
            {
                schema = factory.Create(null, includeProperties);
            }
            else
            {
                schema = factory.Create(objectClasses, includeProperties);
            }

            return Request.CreateResponse(HttpStatusCode.OK, schema);
        }

        [HttpGet]
        [ActionName("properties")]
        public IList<SchemaProperty> GetProperties([FromUri] string[] propertyNames)
        {
            SchemaCreator factory = new SchemaCreator(this.adaxesService, this.schemaUtils);

            // Likewise an empty name list returns definitions of all schema properties.
            if (propertyNames == null || propertyNames.Length == 0)
            {
                return factory.GetProperties((string[])null);
            }
            else
            {
                return factory.GetProperties(propertyNames);
            }
        }

        [HttpGet]
        [ActionName("aliases")]
        public IList<Alias> GetSchemaAliases()
        {
            return this.attributeAliasesProvider.GetAliasesAttributes();
        }

        private bool IsNotModified(string currentETag)
        {
            // Tags are compared ignoring case with the quoted string CalculateETag returns, so a
            // client tag must keep its quotes to match.
            return Request.Headers.IfNoneMatch.Any(x =>
            {
                return StringComparer.OrdinalIgnoreCase.Equals(currentETag, x.Tag);
            });
        }

        private string CalculateETag(IConfigurationRestrictor configurationRestrictor)
        {
            // Parts are combined with XOR: for example a change counter of 10 and a restrictor
            // hash of 3 give 9, and XOR with SchemaVersion 2 gives 11, sent as the tag "11"
            // including its quotes.
            long hash = this.schemaUtils.CalculateSchemaUsnChanged(this.adaxesService.Schema);

            hash = hash ^ configurationRestrictor.SchemaRestrictor.CalculateStateHash();

            hash = hash ^ SchemaVersion;

            // Invariant culture keeps the digits and minus sign the same whatever the server
            // culture; the quotes make it a valid entity tag.
            return "\"" + hash.ToString(CultureInfo.InvariantCulture) + "\"";
        }

        /// <summary>
        /// Built per request from the controller's service and schema helper and keeps no state of
        /// its own between calls.
        /// </summary>
        private class SchemaCreator
        {
            /// <summary>
            /// Classes whose OID contains this prefix anywhere are left out of the unfiltered class
            /// list.
            /// </summary>
            private const string AuxClassOidPrefix = "1.3.6.1.4.1.15741.2.2";
            private const int AllAttributesFindOptions = 0;
            /// <summary>
            /// Option values passed to FindAttributes: zero for the full attribute list, and this
            /// value for the list GetRequiredPropertyOids treats as mandatory.
            /// </summary>
            private const int MandatoryAttributesFindOptions = unchecked((int)0x80000042);
            private const int UnknownObjectErrorCode = unchecked((int)0x80005004);

            /// <summary>
            /// Matched ignoring case against each class's LDAP display name, and only when all
            /// classes are listed.
            /// </summary>
            private static HashSet<string> ignoredObjectClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                // Ignore system mailbox since Adaxes denies to instantiate it.
                "adm-SystemMailbox",
            };

            private IAdaxesService adaxesService;
            private IDirectorySchemaUtils schemaUtils;

            public SchemaCreator(IAdaxesService adaxesService, IDirectorySchemaUtils schemaUtils)
            {
                this.adaxesService = adaxesService;
                this.schemaUtils = schemaUtils;
            }

            public Schema Create(IConfigurationRestrictor configurationRestrictor)
            {
                // If the restrictor returns null allowed types, GetAdmObjectClasses falls back to
                // every concrete class; properties are always included and limited to the allowed
                // property names.
                string[] allowedObjectTypes = configurationRestrictor.SchemaRestrictor.GetAllowedObjectTypes();
                Dictionary<string, IAdmClass> admObjectClasses = this.GetAdmObjectClasses(allowedObjectTypes);

                return this.LoadSchemaForObjectClasses(admObjectClasses, configurationRestrictor.SchemaRestrictor.GetAllowedProperties(), true);
            }

            public Schema Create(string[] objectClasses, bool includeProperties)
            {
                // Passing null for allowed properties means no property filter and no placeholder
                // properties.
                Dictionary<string, IAdmClass> admObjectClasses = this.GetAdmObjectClasses(objectClasses);

                return this.LoadSchemaForObjectClasses(admObjectClasses, null, includeProperties);
            }

            public IList<SchemaProperty> GetProperties(string[] propertyNames)
            {
                List<SchemaProperty> properties = new List<SchemaProperty>();

                // Null lists every property in the order the schema enumerates them.
                if (propertyNames == null)
                {
                    foreach (IAdmProperty2 admProperty in this.adaxesService.Schema.Properties)
                    {
                        properties.Add(this.CreateSchemaProperty(admProperty));
                    }
                }
                else
                {
                    for (int i = 0; i < propertyNames.Length; i++)
                    {
                        try
                        {
                            // Names the schema does not know raise UnknownSchemaObjectException
                            // and are skipped, so the result can be shorter than the request and
                            // positions do not line up with propertyNames.
                            IAdmProperty2 admProperty = this.schemaUtils.GetPropertyByName(this.adaxesService.Schema, propertyNames[i]) as IAdmProperty2;

                            properties.Add(this.CreateSchemaProperty(admProperty));
                        }
                        catch (UnknownSchemaObjectException)
                        {
                        }
                    }
                }

                return properties;
            }

            /// <summary>
            /// Builds the shared property list and the per-class lists in one pass. For example, if
            /// user and group both have cn, the first class adds cn at index 0 and both per-class
            /// entries get Index 0; a class whose display name for cn differs from the shared one
            /// stores that name on its own entry, otherwise DisplayName stays null.
            /// </summary>
            private Schema LoadSchemaForObjectClasses(Dictionary<string, IAdmClass> admObjectClasses, string[] allowedProperties, bool includeProperties)
            {
                List<SchemaObjectType> objectTypes = new List<SchemaObjectType>(admObjectClasses.Count);

                List<SchemaProperty> properties = new List<SchemaProperty>();
                // fetchedProperties records every property that passed the filter; names in
                // allowedProperties found on no class get placeholder definitions at the end.
                HashSet<string> fetchedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, int> propertiesIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

                foreach (KeyValuePair<string, IAdmClass> kvPair in admObjectClasses)
                {

                    string objectClassDisplayName = this.schemaUtils.GetObjectClassDisplayName(kvPair.Value);

                    SchemaObjectType schemaObjectType = new SchemaObjectType(kvPair.Key, objectClassDisplayName);
                    objectTypes.Add(schemaObjectType);

                    if (includeProperties)
                    {
                        // All attributes of the class, each later checked against the filter and
                        // against the class's mandatory OIDs.
                        IADsCollection admPropertyCollection = kvPair.Value.FindAttributes(AllAttributesFindOptions);
                        var requiredPropertyOids = this.GetRequiredPropertyOids(kvPair.Value);

                        // The naming attribute is compared with each property's LDAP display name
                        // to flag the RDN.
                        string rdnAttributeName = (string)kvPair.Value.NamingProperties;

                        foreach (IAdmProperty2 admProperty in admPropertyCollection)
                        {
                            // With a filter, names are matched ignoring case by a linear scan of
                            // allowedProperties.
                            if (allowedProperties == null || allowedProperties.Contains(admProperty.Name, StringComparer.OrdinalIgnoreCase))
                            {
                                fetchedProperties.Add(admProperty.Name);

                                SchemaPropertyForType schemaProperty = new SchemaPropertyForType();
                                schemaObjectType.Properties.Add(schemaProperty);

                                int index;
                                if (!propertiesIndex.TryGetValue(admProperty.Name, out index))
                                {
                                    // Add property to the list of schema properties only here, so we don't add properties that are filtered from visibility
                                    properties.Add(this.CreateSchemaProperty(admProperty));

                                    index = properties.Count - 1;
                                    propertiesIndex.Add(admProperty.Name, index);
                                }

                                schemaProperty.Index = index;

                                string propertyDisplayName = this.schemaUtils.GetPropertyDisplayName(admProperty, kvPair.Key);
                                SchemaProperty schemaPropertyDefinition = properties[index];

                                // Ordinal comparison: a display name differing only in case is
                                // still stored per class.
                                if (!StringComparer.Ordinal.Equals(schemaPropertyDefinition.DisplayName, propertyDisplayName))
                                {
                                    schemaProperty.DisplayName = propertyDisplayName;
                                }

                                // Required is per class: the same property can be mandatory on one
                                // class and optional on another.
                                if (requiredPropertyOids.Contains(admProperty.OID))
                                {
                                    schemaProperty.Options |= SchemaPropertyForTypeOptions.Required;
                                }

                                if (StringComparer.OrdinalIgnoreCase.Equals(rdnAttributeName, admProperty.LdapDisplayName))
                                {
                                    schemaProperty.Options |= SchemaPropertyForTypeOptions.IsRdn;
                                }
                            }
                        }
                    }
                }

                // Placeholders are added only when properties were requested and a filter exists;
                // names matching a fetched property in any case are not duplicated.
                if (includeProperties && allowedProperties != null)
                {
                    foreach (string property in allowedProperties.Except(fetchedProperties, StringComparer.OrdinalIgnoreCase))
                    {
                        properties.Add(this.CreateFakeSchemaProperty(property));
                    }
                }

                Schema schema = new Schema(properties, objectTypes);

                return schema;
            }

            private Dictionary<string, IAdmClass> GetAdmObjectClasses(string[] objectTypes)
            {
                // Keys ignore case, so a request naming User and user yields one entry under the
                // spelling seen first.
                Dictionary<string, IAdmClass> admObjectClasses = new Dictionary<string, IAdmClass>(StringComparer.OrdinalIgnoreCase);

                if (objectTypes != null)
                {
                    for (int i = 0; i < objectTypes.Length; i++)
                    {
                        string objectClass = objectTypes[i];

                        if (!admObjectClasses.ContainsKey(objectClass))
                        {
                            IAdmClass admClass;

                            try
                            {
                                admClass = this.schemaUtils.GetObjectClassByName(this.adaxesService.Schema, objectClass);
                            }
                            catch (COMException e)
                            {
                                // Only the unknown-object error is swallowed and that name
                                // skipped; any other COM failure propagates to the caller.
                                if (e.ErrorCode != UnknownObjectErrorCode)
                                {
                                    throw;
                                }

                                continue;
                            }

                            admObjectClasses.Add(objectClass, admClass);
                        }
                    }
                }
                else
                {
                    foreach (IAdmClass admClass in this.adaxesService.Schema.Classes)
                    {
                        // Abstract and auxiliary classes, classes with the excluded OID prefix,
                        // and the ignored names are skipped.
                        if (admClass.Abstract
                            || admClass.Auxiliary
                            || admClass.OID.Contains(AuxClassOidPrefix)
                            ||  ignoredObjectClasses.Contains(admClass.LdapDisplayName))
                        {
                            continue;
                        }

                        // Keyed by LDAP display name ignoring case, the same key comparison the
                        // explicit-list branch uses.
                        admObjectClasses.Add(admClass.LdapDisplayName, admClass);
                    }
                }

                return admObjectClasses;
            }

            private HashSet<string> GetRequiredPropertyOids(IAdmClass admClass)
            {
                // Unlike the full list, this collection yields OID strings, which
                // LoadSchemaForObjectClasses compares with each property's OID.
                IADsCollection admPropertyCollection = admClass.FindAttributes(MandatoryAttributesFindOptions);

                HashSet<string> requiredPropertyOids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string oid in admPropertyCollection)
                {
                    requiredPropertyOids.Add(oid);
                }

                return requiredPropertyOids;
            }

            private SchemaProperty CreateSchemaProperty(IAdmProperty2 property)
            {
                // A null class name asks for the class-independent display name used in the shared
                // definition.
                string propertyDisplayName = this.schemaUtils.GetPropertyDisplayName(property, null);

                DirectoryPropertyType propertyType = this.schemaUtils.GetPropertyType(property);

                return new SchemaProperty(property, propertyType, propertyDisplayName);
            }

            private SchemaProperty CreateFakeSchemaProperty(string property)
            {
                // Placeholders have no schema object, so the display name is looked up by name and
                // the type is Unknown.
                string propertyDisplayName = this.schemaUtils.GetPropertyDisplayName(this.adaxesService.Schema, property, null);

                return new SchemaProperty(property, DirectoryPropertyType.Unknown, propertyDisplayName);
            }
        }
    }

    /// <summary>
    /// One object class in the response; its Properties entries point into Schema.Properties by
    /// Index.
    /// </summary>
    public class SchemaObjectType
    {
        private string name;
        private string displayName;
        private List<SchemaPropertyForType> properties = new List<SchemaPropertyForType>();

        public SchemaObjectType(string name, string displayName)
        {
            this.displayName = displayName;
            this.name = name;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string DisplayName
        {
            get { return this.displayName; }
        }

        public IList<SchemaPropertyForType> Properties
        {
            get { return this.properties; }
        }
    }

    /// <summary>
    /// Client-facing definition of one property. The schema-backed constructor derives option flags
    /// and value ranges; the name-only constructor builds placeholders with no options.
    /// </summary>
    public class SchemaProperty
    {
        private const int ConstructedAttributeSystemFlag = 4;

        private string name;
        private string displayName;
        private DirectoryPropertyType propertyType;
        private SchemaPropertyOptions options;
        private int? minRange;
        private int? maxRange;

        /// <summary>
        /// Shown as read-only even when the schema flags would allow writing.
        /// </summary>
        private static HashSet<string> forceReadOnlyProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "lastLogon",
            "lastLogoff",
            "logonCount",
            "isCriticalSystemObject",
            "sAMAccountType",
            "objectCategory",
        };

        /// <summary>
        /// Kept writable even when the schema marks them system-only, constructed or calculated.
        /// </summary>
        private static HashSet<string> forceReadWriteProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "adm-ProtectedFromDeletion",
            "name",
            "memberOf"
        };

        public SchemaProperty(IAdmProperty2 admProperty, DirectoryPropertyType propertyType, string displayName)
        {
            if (admProperty == null)
            {
                throw new ArgumentNullException("admProperty");
            }

            this.name = admProperty.Name;
            this.displayName = displayName;
            this.propertyType = propertyType;

            // description is reported as single-valued even when the schema marks it multi-valued.
            if (admProperty.MultiValued && !StringComparer.OrdinalIgnoreCase.Equals(name, "description"))
            {
                options |= SchemaPropertyOptions.MultiValued;
            }

            if (Adaxes.Directory.ServerInfo.NtdsSchemaQuery.AdaxesCustomAttributes.Contains(name))
            {
                options |= SchemaPropertyOptions.AdaxesVirtual;
            }

            bool isAdaxesCalculatedAttribute = Adaxes.Directory.ServerInfo.NtdsSchemaQuery.AdaxesCalculatedAttributes.Contains(name);
            if (isAdaxesCalculatedAttribute)
            {
                options |= SchemaPropertyOptions.AdaxesCalculated;
            }

            // Constructed attributes are detected by ConstructedAttributeSystemFlag in
            // SystemFlags; calculated and system-only attributes count as read-only too.
            bool forcedReadOnly = isAdaxesCalculatedAttribute || admProperty.SystemOnly || (admProperty.SystemFlags & ConstructedAttributeSystemFlag) != 0;

            // Reads as (forced and not in forceReadWriteProperties) or (not forced and in
            // forceReadOnlyProperties), since && binds tighter than ||. For example, logonCount
            // with none of the flags above still becomes ReadOnly, while a system-only property
            // listed in forceReadWriteProperties does not.
            if (forcedReadOnly && !forceReadWriteProperties.Contains(name) || !forcedReadOnly && forceReadOnlyProperties.Contains(name))
            {
                options |= SchemaPropertyOptions.ReadOnly;
            }

            if (Adaxes.Directory.ServerInfo.NtdsSchemaQuery.DefaultUiAttributes.Contains(name))
            {
                options |= SchemaPropertyOptions.VisibleByDefault;
            }

            // Ranges stay null when the schema has none or when reading them throws
            // DirectoryComException, so a missing range and a failed read look the same to
            // clients.
            if (admProperty.HasMinRange)
            {
                try
                {
                    this.minRange = admProperty.MinRange;
                }
                catch (DirectoryComException)
                {
                    // Don't know why we sometimes fail here with this exception.
                }
            }

            if (admProperty.HasMaxRange)
            {
                try
                {
                    this.maxRange = admProperty.MaxRange;
                }
                catch (DirectoryComException)
                {
                    // Don't know why we sometimes fail here with this exception.
                }
            }
        }

        /// <summary>
        /// Used for placeholders: options are None and both ranges stay null.
        /// </summary>
        public SchemaProperty(string propertyName, DirectoryPropertyType propertyType, string displayName)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            this.name = propertyName;
            this.displayName = displayName;
            this.propertyType = propertyType;
            this.options = SchemaPropertyOptions.None;
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string DisplayName
        {
            get { return this.displayName; }
            set { this.displayName = value; }
        }

        public DirectoryPropertyType PropertyType
        {
            get { return this.propertyType; }
            set { this.propertyType = value; }
        }

        [DefaultValue(SchemaPropertyOptions.None)]
        public SchemaPropertyOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }

        [DefaultValue(null)]
        public int? MinRange
        {
            get { return this.minRange; }
            set { this.minRange = value; }
        }

        [DefaultValue(null)]
        public int? MaxRange
        {
            get { return this.maxRange; }
            set { this.maxRange = value; }
        }
    }

    /// <summary>
    /// Per-class view of one property; Index locates the full definition in Schema.Properties.
    /// </summary>
    public class SchemaPropertyForType
    {
        private int index;
        private string displayName;
        private SchemaPropertyForTypeOptions options;

        public int Index
        {
            get { return this.index; }
            set { this.index = value; }
        }

        /// <summary>
        /// Null unless this class shows the property under a name other than the shared
        /// definition's.
        /// </summary>
        [DefaultValue(null)]
        public string DisplayName
        {
            get { return this.displayName; }
            set { this.displayName = value; }
        }

        /// <summary>
        /// Carries the Required and IsRdn flags set while loading the class.
        /// </summary>
        [DefaultValue(SchemaPropertyForTypeOptions.None)]
        public SchemaPropertyForTypeOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }
    }
}
