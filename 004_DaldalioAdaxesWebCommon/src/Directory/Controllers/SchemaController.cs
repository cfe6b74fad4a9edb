/*
 * Serves directory schema data through Web API GET actions: a schema limited by a named
 * configuration, a schema for given object classes, single properties by name, and attribute
 * aliases. Each schema request builds a fresh private SchemaCreator from the injected Adaxes
 * service and schema utilities. It resolves object classes, walks their attributes and flattens
 * them into one shared property list that per-type entries point into by index. The configuration
 * action also derives an ETag from the schema's USN state, the restrictor's state hash and a
 * version constant, and answers 304 Not Modified when the client's If-None-Match holds that tag,
 * so no schema is built.
 */
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Configuration.Provider;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    /// <summary>
    /// Provides methods for retrieving information about schema by the configuration.
    /// </summary>
    public class SchemaController : ApiController
    {
        /// <summary>
        /// XORed into every ETag, so changing this number changes all tags even when schema and
        /// restrictor state stay the same, and clients holding a cached schema under an old tag get
        /// a full response again.
        /// </summary>
        private const int SchemaVersion = 2;

        private IAdaxesService adaxesService;
        private IDirectorySchemaUtils schemaUtils;
        private IWebUIConfigurationProvider configurationProvider;
        private IConfigurationRestrictorProvider configurationRestrictorProvider;
        private IAttributeAliasesProvider attributeAliasesProvider;

        public SchemaController(IAdaxesService adaxesService, IDirectorySchemaUtils schemaUtils,
            IWebUIConfigurationProvider configurationProvider,
            IConfigurationRestrictorProvider configurationRestrictorProvider,
            IAttributeAliasesProvider attributeAliasesProvider)
        {
            // All five dependencies are checked here, so a missing one fails at construction
            // instead of on the first request that uses it.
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

        /// <summary>
        /// Returns schema by configuration.
        /// </summary>
        /// <param name="configurationName">Name of the configuration.</param>
        /// <returns>
        /// Schema restricted by the configuration.
        /// </returns>
        [ActionName("SchemaByConfiguration")]
        [HttpGet]
        public async Task<HttpResponseMessage> GetSchemaByConfiguration(string configurationName)
        {
            var configuration = await this.configurationProvider.GetConfiguration(configurationName);

            // The restrictor is looked up by the same configuration name; its SchemaRestrictor
            // feeds both the ETag and the allowed object types and properties of the built schema.
            var configurationRestrictor = this.configurationRestrictorProvider.GetRestrictor(configurationName);

            var eTag = this.CalculateETag(configurationRestrictor);

            // The tag is computed before any schema is built, so a match returns 304 at the cost
            // of the USN and hash calculation only; the same tag is echoed on the 304 response.
            if (this.IsNotModified(eTag))
            {
                var notModifiedResult = this.Request.CreateResponse(HttpStatusCode.NotModified);
                notModifiedResult.Headers.ETag = new EntityTagHeaderValue(eTag);
                return notModifiedResult;
            }

            // Only reached when the client's tag is missing or stale; the full schema is built and
            // sent with the current tag for the next conditional request.
            var schemaCreator = new SchemaCreator(this.adaxesService, this.schemaUtils);

            Schema schema = schemaCreator.Create(configurationRestrictor);

            HttpResponseMessage responseMessage = this.Request.CreateResponse(HttpStatusCode.OK, schema);

            responseMessage.Headers.ETag = new EntityTagHeaderValue(eTag);

            return responseMessage;
        }

        /// <summary>
        /// Returns schema by object classes names.
        /// </summary>
        /// <param name="objectClasses">An array of object classes names.</param>
        /// <returns>
        /// Schema restricted by object classes names.
        /// </returns>
        [ActionName("SchemaByObjectClasses")]
        [HttpGet]
        public HttpResponseMessage GetSchemaByObjectClasses([FromUri]string[] objectClasses)
        {
            SchemaCreator schemaCreator = new SchemaCreator(this.adaxesService, this.schemaUtils);

            Schema schema;

            // A missing and an empty array are treated alike: both become null, which makes
            // GetAdmObjectClasses load every concrete class and the string overload of Create pass
            // includeProperties false, so the result lists object types without any properties.
            if (objectClasses == null || objectClasses.Length == 0)
            {
                schema = schemaCreator.Create((string[])null);
            }
            else
            {
                schema = schemaCreator.Create(objectClasses);
            }

            HttpResponseMessage responseMessage = this.Request.CreateResponse(HttpStatusCode.OK, schema);

            return responseMessage;
        }

        /// <summary>
        /// Get properties by name.
        /// </summary>
        /// <param name="propertyNames">An array of property names.</param>
        /// <returns>List of properties</returns>
        [HttpGet]
        [ActionName("Properties")]
        public HttpResponseMessage GetProperties([FromUri] string[] propertyNames)
        {
            // Results keep the order of the requested names; names the schema does not know are
            // left out, so the list can be shorter than the request.
            var schemaCreator = new SchemaCreator(this.adaxesService, this.schemaUtils);
            var properties = schemaCreator.GetProperties(propertyNames);
            return this.Request.CreateResponse(HttpStatusCode.OK, properties);
        }

        /// <summary>
        /// Get aliases for schema.
        /// </summary>
        [ActionName("SchemaAliases")]
        [HttpGet]
        public IList<Alias> GetSchemaAliases()
        {
            // Returned as is from the aliases provider, with no ETag or configuration filtering.
            return attributeAliasesProvider.GetAliasesAttributes();
        }

        private bool IsNotModified(string currentETag)
        {
            // Any one of the client's tags may match, compared case-insensitively; both sides
            // include the surrounding quotes, since CalculateETag adds them and Tag keeps them.
            return (this.Request.Headers.IfNoneMatch.Any(x => StringComparer.OrdinalIgnoreCase.Equals(currentETag, x.Tag)));
        }

        private string CalculateETag(IConfigurationRestrictor configurationRestrictor)
        {
            // Example: a USN state of 1000 XOR a restrictor hash of 6 gives 1006, and XOR
            // SchemaVersion 2 gives 1004, so the tag is "1004" in quotes; a change in either input
            // flips bits and so changes the tag.
            long state = this.schemaUtils.CalculateSchemaUsnChanged(this.adaxesService.Schema);

            state = state ^ configurationRestrictor.SchemaRestrictor.CalculateStateHash();

            state ^= SchemaVersion;

            return '"' + state.ToString(CultureInfo.InvariantCulture) + '"';
        }

        /// <summary>
        /// Holds only the two dependencies and keeps no state between calls; each action creates
        /// its own instance.
        /// </summary>
        private class SchemaCreator
        {
            private IAdaxesService adaxesService;
            private IDirectorySchemaUtils schemaUtils;

            public SchemaCreator(IAdaxesService adaxesService, IDirectorySchemaUtils schemaUtils)
            {
                this.adaxesService = adaxesService;
                this.schemaUtils = schemaUtils;
            }

            /// <summary>
            /// Properties are always included here, filtered by the restrictor's allowed property
            /// names.
            /// </summary>
            public Schema Create(IConfigurationRestrictor configurationRestrictor)
            {
                string[] allowedObjectTypes = configurationRestrictor.SchemaRestrictor.GetAllowedObjectTypes();

                Dictionary<string, Interop.Adsi.Schema.IAdmClass> admObjectClasses = this.GetAdmObjectClasses(allowedObjectTypes);

                return LoadSchemaForObjectClasses(admObjectClasses,
                                                  configurationRestrictor.SchemaRestrictor.GetAllowedProperties(),
                                                  true);
            }

            /// <summary>
            /// Properties are included only when a non-empty class list is given; with null, every
            /// concrete class comes back without properties.
            /// </summary>
            public Schema Create(string[] objectClasses)
            {
                Dictionary<string, Interop.Adsi.Schema.IAdmClass> admObjectClasses = this.GetAdmObjectClasses(objectClasses);

                return LoadSchemaForObjectClasses(admObjectClasses, null,
                                                  objectClasses != null && objectClasses.Length > 0);
            }

            /// <summary>
            /// A lookup that throws UnknownSchemaObjectException, or returns an object that is not
            /// an IAdmProperty2, is skipped rather than failing the whole request.
            /// </summary>
            public IList<SchemaProperty> GetProperties(string[] propertyNames)
            {
                List<SchemaProperty> properties = new List<SchemaProperty>();
                for (int i = 0; i < propertyNames.Length; i++)
                {
                    Interop.Adsi.Schema.IAdmProperty2 property;
                    try
                    {
                        property =
                            this.schemaUtils.GetPropertyByName(adaxesService.Schema, propertyNames[i]) as
                            Interop.Adsi.Schema.IAdmProperty2;
                    }
                    catch (Adsi.UnknownSchemaObjectException)
                    {
                        property = null;
                    }
                    if (property != null)
                    {
                        properties.Add(CreateSchemaProperty(property));
                    }
                }

                return properties;
            }

            /// <summary>
            /// Flattens attributes of all classes into one list: each distinct attribute name gets
            /// a single SchemaProperty, and each object type gets SchemaPropertyForType entries
            /// that hold its index. Example: if user and group both have description, it is stored
            /// once at, say, index 3, and both types point to 3.
            /// </summary>
            private Schema LoadSchemaForObjectClasses(Dictionary<string, Interop.Adsi.Schema.IAdmClass> admObjectClasses,
                                                      string[] allowedProperties, bool includeProperties)
            {
                List<SchemaObjectType> schemaObjectTypes = new List<SchemaObjectType>(admObjectClasses.Count);

                List<SchemaProperty> schemaProperties = new List<SchemaProperty>();

                // Records which allowed names matched a real attribute, so the rest can be added
                // as placeholder properties at the end.
                HashSet<string> addedAllowedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                Dictionary<string, int> propertyToIndexMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

                foreach (var admObjectClassEntry in admObjectClasses)
                {
                    string displayName = this.schemaUtils.GetObjectClassDisplayName(admObjectClassEntry.Value);

                    var addedObjectType = new SchemaObjectType(admObjectClassEntry.Key, displayName);

                    schemaObjectTypes.Add(addedObjectType);

                    if (includeProperties)
                    {
                        // Each item is cast to IAdmProperty2 by the foreach below.
                        var attributes = admObjectClassEntry.Value.FindAttributes(0);

                        var requiredPropertyOids = GetRequiredPropertyOids(admObjectClassEntry.Value);

                        // The naming property is compared to each attribute's LDAP display name,
                        // case-insensitively, to mark the RDN.
                        string rdnProperty =
                            (string)admObjectClassEntry.Value.NamingProperties;

                        foreach (Interop.Adsi.Schema.IAdmProperty2 attribute in attributes)
                        {
                            // A null list means no filtering: every attribute of the class is
                            // kept.
                            if (allowedProperties == null || allowedProperties.Contains(attribute.Name, StringComparer.OrdinalIgnoreCase))
                            {
                                addedAllowedProperties.Add(attribute.Name);

                                var objectTypeProperty = new SchemaPropertyForType();

                                addedObjectType.Properties.Add(objectTypeProperty);

                                int index;
                                // The first class that has an attribute creates its shared entry;
                                // later classes only reuse the index.
                                if (!propertyToIndexMap.TryGetValue(attribute.Name, out index))
                                {
                                    schemaProperties.Add(CreateSchemaProperty(attribute));
                                    index = schemaProperties.Count - 1;
                                    propertyToIndexMap.Add(attribute.Name, index);
                                }

                                objectTypeProperty.Index = index;

                                // The shared property's name was built with no class context; the
                                // name for this class is stored on the per-type entry only when it
                                // differs in an ordinal comparison, otherwise that entry's
                                // DisplayName is left unset.
                                string type = this.schemaUtils.GetPropertyDisplayName(attribute, admObjectClassEntry.Key);

                                var schemaProperty = schemaProperties[index];

                                if (!StringComparer.Ordinal.Equals(schemaProperty.DisplayName, type))
                                {
                                    objectTypeProperty.DisplayName = type;
                                }

                                // Membership is tested by OID against the set from
                                // GetRequiredPropertyOids, case-insensitively.
                                if (requiredPropertyOids.Contains(attribute.OID))
                                {
                                    objectTypeProperty.Options |= SchemaPropertyForTypeOptions.Required;
                                }

                                if (StringComparer.OrdinalIgnoreCase.Equals(rdnProperty, attribute.LdapDisplayName))
                                {
                                    objectTypeProperty.Options |= SchemaPropertyForTypeOptions.IsRdn;
                                }
                            }
                        }
                    }
                }

                // Allowed names that matched no attribute of any loaded class are appended as
                // Unknown-type properties. They come after all real ones, so indices already given
                // out stay valid, and no object type points to them.
                if (includeProperties && allowedProperties != null)
                {
                    foreach (string fakeProperty in allowedProperties.Except(addedAllowedProperties, StringComparer.OrdinalIgnoreCase))
                    {
                        schemaProperties.Add(this.CreateFakeSchemaProperty(fakeProperty));
                    }
                }

                return new Schema(schemaProperties, schemaObjectTypes);
            }

            /// <summary>
            /// Keys compare case-insensitively, so a repeated requested name is resolved once. A
            /// COM error with the code checked below makes that name be skipped, while any other
            /// COM error propagates. With null input, every class that is neither abstract nor
            /// auxiliary and whose OID does not contain the fixed prefix is loaded, keyed by LDAP
            /// display name.
            /// </summary>
            private Dictionary<string, Interop.Adsi.Schema.IAdmClass> GetAdmObjectClasses(string[] objectTypes)
            {
                Dictionary<string, Interop.Adsi.Schema.IAdmClass> admObjectClasses =
                    new Dictionary<string, Interop.Adsi.Schema.IAdmClass>(StringComparer.OrdinalIgnoreCase);

                if (objectTypes != null)
                {
                    foreach (var objectType in objectTypes)
                    {
                        if (!admObjectClasses.ContainsKey(objectType))
                        {
                            Interop.Adsi.Schema.IAdmClass admClass;
                            try
                            {
                                admClass = this.schemaUtils.GetObjectClassByName(this.adaxesService.Schema, objectType);
                            }
                            catch (System.Runtime.InteropServices.COMException comEx)
                            {
                                if (comEx.ErrorCode == unchecked((int)0x80005004))
                                {
                                    continue;
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            admObjectClasses.Add(objectType, admClass);
                        }
                    }
                }
                else
                {
                    Interop.Adsi.PersistentObjects.IADsCollection classes = this.adaxesService.Schema.Classes;

                    foreach (Interop.Adsi.Schema.IAdmClass admClass in classes)
                    {
                        if (!admClass.Abstract && !admClass.Auxiliary && !admClass.OID.Contains("1.3.6.1.4.1.15741.2"))
                        {
                            admObjectClasses.Add(admClass.LdapDisplayName, admClass);
                        }
                    }
                }

                return admObjectClasses;
            }

            private HashSet<string> GetRequiredPropertyOids(Interop.Adsi.Schema.IAdmClass admClass)
            {
                // The flag value passed here selects which attributes come back; each result is
                // cast to a string and used as an OID.
                var attributes = admClass.FindAttributes(unchecked((int)0x80000042));

                HashSet<string> requiredPropertyOids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var attribute in attributes)
                {
                    requiredPropertyOids.Add((string)attribute);
                }

                return requiredPropertyOids;
            }

            private SchemaProperty CreateSchemaProperty(Interop.Adsi.Schema.IAdmProperty2 property)
            {
                // A null class gives the class-independent display name used for the shared
                // property entry.
                string displayName = this.schemaUtils.GetPropertyDisplayName(property, null);

                DirectoryPropertyType propType = this.schemaUtils.GetPropertyType(property);

                return new SchemaProperty(property, propType, displayName);
            }

            /// <summary>
            /// Used for allowed names with no matching attribute: only the name is known, so the
            /// type is Unknown and the display name is looked up from the schema by name.
            /// </summary>
            private SchemaProperty CreateFakeSchemaProperty(string property)
            {
                string displayName = this.schemaUtils.GetPropertyDisplayName(adaxesService.Schema, property, null);
                return new SchemaProperty(property, DirectoryPropertyType.Unknown, displayName);
            }
        }
    }
}
