/*
 * Holds the SPML service description, built once per process: an SPML schema and a capabilities
 * list are deserialized from XML files under the application base directory, and the schema is
 * wrapped in a compound DSML schema. The lazily created singleton loads both files on first
 * access, and any read or parse failure surfaces as an InitializationException. Target identifiers
 * are not cached; each call recomputes them from whichever provider the configuration section
 * enables, using the current caller's credentials for managed domains. A second lazily built map
 * turns capability codes into the object classes they apply to, which drives per-class capability
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using Daldalio.Adaxes.SpmlWebService.Common;
using Daldalio.Adaxes.SpmlWebService.Configuration;
using Daldalio.Adaxes.SpmlWebService.Resources;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Profiles.Dsml.Schema;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Adaxes.SpmlWebService.Configuration
{
    public class SpmlTargetsInfo
    {
        /// <summary>
        /// Extra target identifier, appended after the managed domain names only when at least one
        /// domain is found.
        /// </summary>
        public const string AllDomains = "all domains";

        /// <summary>
        /// GetNamespacePrefix returns one of these two prefixes, depending on which provider is
        /// enabled.
        /// </summary>
        public const string LdapNamespacePrefix = "LDAP:";
        public const string AdaxesNamespacePrefix = "Adaxes:";

        /// <summary>
        /// Separate locks, so building the singleton and building the capability map do not wait on
        /// each other.
        /// </summary>
        private static readonly object instanceSync = new object();
        private static readonly object capabilityCodesToObjectClassMapSync = new object();

        private static SpmlTargetsInfo instance;

        /// <summary>
        /// Static, so it is built once per process; it is keyed by capability code and holds the
        /// object class names each capability applies to.
        /// </summary>
        private static IDictionary<CapabilityCode, Collection<string>> capabilityCodesToObjectClassMap;

        private Schema schema;
        private DsmlCompoundSchema dsmlCompoundSchema;
        private CapabilitiesList capabilitiesList;

        public static SpmlTargetsInfo Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from loading the files
                // twice.
                if (instance == null)
                {
                    lock (instanceSync)
                    {
                        if (instance == null)
                        {
                            // If CreateInstance throws, instance stays null, so the next access
                            // tries the load again.
                            instance = CreateInstance();
                        }
                    }
                }
                return instance;
            }
        }

        public CapabilitiesList CapabilitiesList
        {
            get { return capabilitiesList; }
        }

        public static string Profile
        {
            get { return "urn:oasis:names:tc:SPML:2:0:DSML"; }
        }

        public Schema Schema
        {
            get { return schema; }
        }

        public DsmlCompoundSchema DsmlCompoundSchema
        {
            get { return dsmlCompoundSchema; }
        }

        /// <summary>
        /// Built on first use from this instance's CapabilitiesList; the configuration files must
        /// already be loaded.
        /// </summary>
        private IDictionary<CapabilityCode, Collection<string>> CapabilityCodesToObjectClassMap
        {
            get
            {
                if (capabilityCodesToObjectClassMap == null)
                {
                    lock (capabilityCodesToObjectClassMapSync)
                    {
                        if (capabilityCodesToObjectClassMap == null)
                        {
                            capabilityCodesToObjectClassMap = BuildCapabilityCodesToObjectClassMap();
                        }
                    }
                }
                return capabilityCodesToObjectClassMap;
            }
        }

        /// <summary>
        /// A code absent from the map is never supported, and an empty class list counts as
        /// applying to every class. Example: a capability whose AppliesTo lists only "user" returns
        /// true for "user" and false for "group".
        /// </summary>
        public bool IsCapabilitySupportedForObjectClass(CapabilityCode capabilityCode, string objectClass)
        {
            if (!CapabilityCodesToObjectClassMap.ContainsKey(capabilityCode))
            {
                return false;
            }

            return CapabilityCodesToObjectClassMap[capabilityCode].Contains(objectClass) ||
                CapabilityCodesToObjectClassMap[capabilityCode].Count == 0;
        }

        /// <summary>
        /// Only asynchronous and synchronous modes are accepted; any other value returns false.
        /// </summary>
        public static bool IsExecutionModeSupported(ExecutionMode executionMode)
        {
            return executionMode == ExecutionMode.Asynchronous || executionMode == ExecutionMode.Synchronous;
        }

        /// <summary>
        /// An empty target ID is accepted only when exactly one target exists. Under Adaxes, one
        /// visible domain yields two IDs (the domain plus AllDomains), so an empty ID is then
        /// rejected.
        /// </summary>
        public static bool IsTargetSupported(string targetId)
        {
            IList<string> targetIds = GetTargetIds();
            if (string.IsNullOrEmpty(targetId))
            {
                return targetIds.Count == 1;
            }
            return targetIds.Contains(targetId);
        }

        /// <summary>
        /// Adaxes is checked first. If neither provider is enabled, this throws
        /// InvalidOperationException; the configuration section's load-time checks reject that
        /// state.
        /// </summary>
        public static string GetNamespacePrefix()
        {
            if (!ConfigurationProvider.WebServiceSection.AdaxesProvider.Disabled)
            {
                return AdaxesNamespacePrefix;
            }

            if (!ConfigurationProvider.WebServiceSection.LdapProvider.Disabled)
            {
                return LdapNamespacePrefix;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Returns null rather than throwing when the class is not in the schema.
        /// </summary>
        public ObjectClassDefinition GetObjectClassDefinition(string objectClass)
        {
            if (!DsmlCompoundSchema.ObjectClasses.Contains(objectClass))
            {
                return null;
            }

            return DsmlCompoundSchema.ObjectClasses[objectClass];
        }

        /// <summary>
        /// Every target shares the same profile, schema and capabilities; only the ID differs.
        /// </summary>
        public IList<Target> GetTargets()
        {
            List<Target> targets = new List<Target>();
            IList<string> targetIds = GetTargetIds();
            foreach (string targetId in targetIds)
            {
                Target target = new Target(targetId, Profile, Schema, CapabilitiesList);
                targets.Add(target);
            }

            return targets;
        }

        /// <summary>
        /// Dictionary.Add throws if the capabilities file lists the same capability code twice.
        /// </summary>
        private IDictionary<CapabilityCode, Collection<string>> BuildCapabilityCodesToObjectClassMap()
        {
            IDictionary<CapabilityCode, Collection<string>> result =
                new Dictionary<CapabilityCode, Collection<string>>();
            foreach (Capability capability in CapabilitiesList.Capabilities)
            {
                Collection<string> classes = new Collection<string>();
                foreach (SchemaEntityRef schemaEntityRef in capability.AppliesTo)
                {
                    classes.Add(schemaEntityRef.EntityName);
                }

                result.Add(capability.CapabilityCode, classes);
            }

            return result;
        }

        private static SpmlTargetsInfo CreateInstance()
        {
            SpmlTargetsInfo info = new SpmlTargetsInfo();
            info.LoadConfigurationObjects();
            return info;
        }

        /// <summary>
        /// Rebuilt on every call; under Adaxes it queries managed domains with the current
        /// execution context's credentials, so the result can differ from one caller to the next.
        /// </summary>
        private static IList<string> GetTargetIds()
        {
            IList<string> ids = new List<string>();
            if (!ConfigurationProvider.WebServiceSection.AdaxesProvider.Disabled)
            {
                ManagedDomainCache cache = new ManagedDomainCache(Common.ExecutionContext.Current.UserCredential);

                foreach (ManagedDomain domain in cache.GetDomains(true))
                {
                    ids.Add(domain.Name);
                }
                
                // With no visible domains, the list stays empty and no AllDomains entry is added.
                if (ids.Count > 0)
                {
                    ids.Add(AllDomains);
                }
            }
            else if (!ConfigurationProvider.WebServiceSection.LdapProvider.Disabled)
            {
                // LDAP mode exposes a single target named after the configured domain.
                ids.Add(ConfigurationProvider.WebServiceSection.LdapProvider.DomainName);
            }

            return ids;
        }

        /// <summary>
        /// The compound schema is built from the schema, so the schema must load first; a schema
        /// failure throws before the capabilities file is read.
        /// </summary>
        private void LoadConfigurationObjects()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            schema = LoadSpmlSchema(baseDirectory);
            Collection<Schema> schemas = new Collection<Schema>();
            schemas.Add(schema);
            dsmlCompoundSchema = new DsmlCompoundSchema(schemas);
            capabilitiesList = LoadCapabilities(baseDirectory);
        }

        /// <summary>
        /// An absolute path in the setting replaces the base directory, because Path.Combine
        /// returns a rooted second argument unchanged.
        /// </summary>
        private static CapabilitiesList LoadCapabilities(string baseDirectory)
        {
            string fileName = Path.Combine(
                baseDirectory, ConfigurationProvider.WebServiceSection.CapabilitiesFile);

            return (CapabilitiesList)DeserializeObjectFromFile(fileName);
        }
        
        private static Schema LoadSpmlSchema(string baseDirectory)
        {
            string fileName = Path.Combine(
                baseDirectory, ConfigurationProvider.WebServiceSection.SchemaFile);

            return (Schema)DeserializeObjectFromFile(fileName);
        }

        /// <summary>
        /// Opens the file read-only while letting other readers share it, turns off validation,
        /// skips comments, and lets ObjectFactory build the object from the XML. The caller's cast
        /// sits outside this try, so a file holding the wrong type throws InvalidCastException
        /// rather than InitializationException.
        /// </summary>
        private static object DeserializeObjectFromFile(string fileName)
        {
            try
            {
                FileAccess access = FileAccess.Read;
                FileMode mode = FileMode.Open;
                FileShare share = FileShare.Read;
                using (FileStream fileStream = new FileStream(fileName, mode, access, share))
                {
                    XmlReaderSettings xmlSettings = new XmlReaderSettings();
                    xmlSettings.ValidationType = ValidationType.None;
                    xmlSettings.IgnoreComments = true;
                    using (XmlReader xmlReader = XmlReader.Create(fileStream, xmlSettings))
                    {
                        return ObjectFactory.Instance.Create(xmlReader);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or malformed XML, is rewrapped with the file
                // name, so the error names the file that failed.
                string message = ExceptionHelper.FormatMessage(
                    Strings.ErrorReadInitFileTemplate, fileName);

                throw new InitializationException(message, ex);
            }
        }
    }
}
