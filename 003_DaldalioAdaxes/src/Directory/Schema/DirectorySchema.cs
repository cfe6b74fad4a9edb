/*
 * Holds one built schema: arrays of attribute types, object classes and content rules, each paired
 * with a case-insensitive lookup map, plus a syntax table and the matching rules. The internal
 * constructor takes the context id, the timestamp, the hash and the built items from a
 * DirectorySchemaBuilder, and every later lookup reads these maps. Each item map indexes items
 * under their name and OID, and attribute types and object classes also under their GUID as a
 * 32-digit hex string, so string and Guid lookups share one map. The syntax map is not serialized,
 * so a deserialized instance needs InitAfterDeserialization before syntax lookups work.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
// SUPPRESS 1591
namespace Daldalio.Adaxes.Directory.Schema
{
    // root object for schema
    // keeps track on schema version
    // maintains read-only schema entry collections
    [Serializable]
    public class DirectorySchema : IDirectorySchema, IDirectorySchemaInternal
    {
        /// <summary>
        /// The read-only list properties return these arrays directly, and the maps hold the same
        /// instances, so an item found by name and one found by OID are the same object.
        /// </summary>
        private AttributeType[] attributeTypes;
        private IDictionary<string, AttributeType> attributeTypesMap;
        private ObjectClass[] objectClasses;
        private IDictionary<string, ObjectClass> objectClassesMap;
        private ContentRule[] contentRules;
        private IDictionary<string, ContentRule> contentRulesMap;

        /// <summary>
        /// Rebuilt from the service context after deserialization; it must be set again before
        /// Syntaxes or GetSyntax are used.
        /// </summary>
        [NonSerialized]
        private Dictionary<SyntaxIdentifier, Syntax> syntaxesMap;

        private MatchingRule[] matchingRules;

        #region Constructors

        internal DirectorySchema(DirectorySchemaBuilder schemaBuilder)
        {
            // The syntax map has to exist before the build context, because every builder's Build
            // receives that context; the item arrays are then built in attribute, object class,
            // content rule order.
            this.syntaxesMap = CreateSyntaxesMap(Syntax.CreateAll(schemaBuilder.ServiceContext));

            var buildContext = new BuildSchemaContext(syntaxesMap);

            this.contextId = schemaBuilder.ContextId;
            this.modifyTimestamp = schemaBuilder.ModifyTimestamp;
            // Copied from the builder's virtual property, so a derived builder can supply a value
            // other than the timestamp-based one.
            this.modifyTimestampHash = schemaBuilder.ModifyTimestampHash;
            this.attributeTypes = schemaBuilder.GetAllAttributeTypes(buildContext);
            this.attributeTypesMap = CreateSchemaItemMap(attributeTypes);
            this.objectClasses = schemaBuilder.GetAllObjectClasses(buildContext);
            this.objectClassesMap = CreateSchemaItemMap(objectClasses);
            this.contentRules = schemaBuilder.GetAllContentRules(buildContext);
            this.contentRulesMap = CreateSchemaItemMap(contentRules);
            this.matchingRules = MatchingRule.GetAll();
        }

        #endregion

        #region IDirectorySchema Members

        readonly string contextId;

        public string ContextId
        {
            get { return contextId; }
        }


        readonly DateTime modifyTimestamp;

        public DateTime ModifyTimestamp
        {
            get { return this.modifyTimestamp; }
        }


        readonly int modifyTimestampHash;

        public int ModifyTimestampHash
        {
            get { return this.modifyTimestampHash; }
        }


        public IReadOnlyList<Syntax> Syntaxes
        {
            get
            {
                // Lists only syntaxes registered with options 0, at most one per SyntaxType value,
                // in ascending order of the enum's values; a type with no options-0 entry is
                // skipped, and a new array is built on every read.
                var synataxTypes = (SyntaxType[])Enum.GetValues(typeof(SyntaxType));
                var returnedSyntaxes = new List<Syntax>(synataxTypes.Length);
                foreach (var synataxType in synataxTypes)
                {
                    if (this.syntaxesMap.TryGetValue(new SyntaxIdentifier(synataxType, 0), out var foundSyntax))
                    {
                        returnedSyntaxes.Add(foundSyntax);
                    }
                }

                return returnedSyntaxes.ToArray();
            }
        }

        public IReadOnlyList<AttributeType> AttributeTypes
        {
            get { return this.attributeTypes; }
        }


        public IReadOnlyList<ObjectClass> ObjectClasses
        {
            get { return this.objectClasses; }
        }

        public IReadOnlyList<ContentRule> ContentRules
        {
            get { return this.contentRules; }
        }

        public IReadOnlyList<MatchingRule> MatchingRules
        {
            get { return this.matchingRules; }
        }

        public AttributeType GetAttributeType(string oidOrName)
        {
            // Null or empty input throws before the lookup. Keys ignore case, so "CN" and "cn"
            // find the same item; a miss throws DirectorySchemaItemNotFoundException with the
            // input in its message.
            Utils.ExceptionHelper.ThrowIfNullOrEmpty(oidOrName, "oidOrName");

            AttributeType result;
            if (!this.attributeTypesMap.TryGetValue(oidOrName, out result))
            {
                throw new DirectorySchemaItemNotFoundException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        Adsi.Resources.Strings.ErrorSchemaItemWasNotFoundTemplate,
                        oidOrName));
            }

            return result;
        }

        public AttributeType GetAttributeType(Guid attributeGuid)
        {
            // The Guid is turned into the same "N" string form that CreateSchemaItemMap registered
            // and goes through the string overload; content rules get no GUID keys, which is why
            // they have no Guid overload.
            var oid = ConvertGuidToString(attributeGuid);
            return GetAttributeType(oid);
        }

        public ObjectClass GetObjectClass(string oidOrName)
        {
            Utils.ExceptionHelper.ThrowIfNullOrEmpty(oidOrName, "oidOrName");

            ObjectClass result;
            if (!this.objectClassesMap.TryGetValue(oidOrName, out result))
            {
                throw new DirectorySchemaItemNotFoundException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        Adsi.Resources.Strings.ErrorSchemaItemWasNotFoundTemplate,
                        oidOrName));
            }

            return result;
        }

        public ObjectClass GetObjectClass(Guid objectClassGuid)
        {
            var oid = ConvertGuidToString(objectClassGuid);
            return GetObjectClass(oid);
        }

        public ContentRule GetContentRule(string oidOrName)
        {
            Utils.ExceptionHelper.ThrowIfNullOrEmpty(oidOrName, "oidOrName");

            ContentRule result;
            if (!this.contentRulesMap.TryGetValue(oidOrName, out result))
            {
                throw new DirectorySchemaItemNotFoundException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        Adsi.Resources.Strings.ErrorSchemaItemWasNotFoundTemplate,
                        oidOrName));
            }

            return result;
        }

        public Syntax GetSyntax(SyntaxType type)
        {
            // Lookup order is the exact type with options 0, then the base syntax from
            // GetBaseSyntax with options 0, then Syntax.Unknown, so a miss returns a value instead
            // of throwing.
            if (this.syntaxesMap.TryGetValue(new SyntaxIdentifier(type, 0), out var foundSyntax))
            {
                return foundSyntax;
            }

            var baseSyntaxType = type.GetBaseSyntax();
            if (this.syntaxesMap.TryGetValue(new SyntaxIdentifier(baseSyntaxType, 0), out foundSyntax))
            {
                return foundSyntax;
            }

            return Syntax.Unknown;
        }

        public AttributeType TryGetAttributeType(string oidOrName)
        {
            Utils.ExceptionHelper.ThrowIfNullOrEmpty(oidOrName, "oidOrName");

            // Unlike GetAttributeType, a miss returns null, but null or empty input still throws.
            this.attributeTypesMap.TryGetValue(oidOrName, out var result);

            return result;
        }

        public AttributeType TryGetAttributeType(Guid attributeGuid)
        {
            var oid = ConvertGuidToString(attributeGuid);
            return TryGetAttributeType(oid);
        }

        public ObjectClass TryGetObjectClass(string oidOrName)
        {
            Utils.ExceptionHelper.ThrowIfNullOrEmpty(oidOrName, "oidOrName");

            this.objectClassesMap.TryGetValue(oidOrName, out var result);

            return result;
        }

        public ObjectClass TryGetObjectClass(Guid objectClassGuid)
        {
            var oid = ConvertGuidToString(objectClassGuid);
            return TryGetObjectClass(oid);
        }

        public ContentRule TryGetContentRule(string oidOrName)
        {
            this.contentRulesMap.TryGetValue(oidOrName, out var result);

            return result;
        }

        public bool ContainsObjectClass(string oidOrName)
        {
            return this.objectClassesMap.ContainsKey(oidOrName);
        }

        public bool ContainsAttributeType(string oidOrName)
        {
            return this.attributeTypesMap.ContainsKey(oidOrName);
        }

        public IDirectorySchemaQueries GetQueries()
        {
            return new DirectorySchemaQueries(this, null);
        }
        #endregion IDirectorySchema Members

        #region IDirectorySchemaInternal Members

        void IDirectorySchemaInternal.InitAfterDeserialization(IAdmServiceContext context)
        {
            // Syntaxes are recreated from the new service context because their map is not
            // serialized, while the item arrays and maps come back from the stream; only attribute
            // types then get AfterInit with the new build context.
            this.syntaxesMap = CreateSyntaxesMap(Syntax.CreateAll(context));
            var buildContext = new BuildSchemaContext(this.syntaxesMap);

            AfterInit(buildContext);
        }

        #endregion IDirectorySchemaInternal Members

        #region Private Methods

        private static Dictionary<string, T> CreateSchemaItemMap<T>(T[] array)
            where T : DirectorySchemaItem
        {
            // Initial capacity is keys per item times item count, e.g. 100 attribute types start
            // at 300 slots; content rules get 2 per item because they register no GUID.
            var schemaItemsCount = 2; // minimum is oid and name
            if (typeof(T) == typeof(AttributeType) || typeof(T) == typeof(ObjectClass))
            {
                schemaItemsCount = 3; // oid, name, guid
            }

            var map = new Dictionary<string, T>(
                array.Length * schemaItemsCount, StringComparer.OrdinalIgnoreCase);

            foreach (var item in array)
            {
                // The name goes in with Add, so a name equal, ignoring case, to any key already
                // present, including an earlier item's OID or GUID string, throws
                // ArgumentException. OID and GUID keys go through AddToMapSafe, where the first
                // item registered keeps the key.
                map.Add(item.Name, item);
                AddToMapSafe(map, item.Oid, item);

                // The continue skips the ObjectClass cast once an attribute type has been handled.
                var attr = item as AttributeType;
                if (attr != null)
                {
                    var guid = ConvertGuidToString(attr.Guid);
                    AddToMapSafe(map, guid, item);
                    continue;
                }

                var objClass = item as ObjectClass;
                if (objClass != null)
                {
                    var guid = ConvertGuidToString(objClass.Guid);
                    AddToMapSafe(map, guid, item);
                }
            }

            return map;
        }

        private static void AddToMapSafe<T>(Dictionary<string, T> dic, string key, T item)
            where T : DirectorySchemaItem
        {
            // An existing key is left alone, so a later item never replaces an earlier one.
            if (dic.ContainsKey(key))
            {
                return;
            }

            dic.Add(key, item);
        }

        private static Dictionary<SyntaxIdentifier, Syntax> CreateSyntaxesMap(Syntax[] syntaxes)
        {
            var map = new Dictionary<SyntaxIdentifier, Syntax>(syntaxes.Length);

            foreach (var syntax in syntaxes)
            {
                // Syntaxes are keyed by type plus options; when Syntax.CreateAll yields two with
                // the same pair, the first one is kept.
                var syntaxId = new SyntaxIdentifier(syntax.Type, syntax.Options);
                if (map.ContainsKey(syntaxId))
                {
                    continue;
                }

                map.Add(syntaxId, syntax);
            }

            return map;
        }

        private static string ConvertGuidToString(Guid itemGuid)
        {
            // Format "N" gives 32 lowercase hex digits with no hyphens or braces; because the maps
            // ignore case, an uppercase string of the same digits also matches.
            return
                itemGuid.ToString("N", CultureInfo.InvariantCulture);
        }

        private void AfterInit(BuildSchemaContext context)
        {
            foreach (var t in attributeTypes)
            {
                t.AfterInit(context);
            }
        }

        #endregion Private Methods
    }
}
