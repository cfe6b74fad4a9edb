/*
 * Collects mutable builders for attribute types, object classes and content rules, each in a
 * dictionary keyed by builder name with case ignored, along with a context id and a modify
 * timestamp. Callers fill it through the Add methods, which throw on a duplicate name, or, in
 * derived classes, through the Append methods, which wrap existing schema items and quietly keep
 * the first builder registered for a name. Build hands the builder to the DirectorySchema
 * constructor, which reads the id, the timestamp and the hash and calls the GetAll methods to turn
 * each builder into an item. Each Build call therefore produces fresh items from the builder state
 * at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;

// SUPPRESS 1591
namespace Daldalio.Adaxes.Directory.Schema
{
    internal class DirectorySchemaBuilder
    {
        /// <summary>
        /// Passed on to DirectorySchema, which creates the set of syntaxes from it.
        /// </summary>
        private readonly IAdmServiceContext serviceContext;
        private string contextId;
        /// <summary>
        /// Stays at the DateTime default of 0 ticks until SetModifyTimestamp is called.
        /// </summary>
        private DateTime modifyTimestamp;
        private readonly Dictionary<string, AttributeTypeBuilder> attributeTypes;
        private readonly Dictionary<string, ObjectClassBuilder> objectClasses;
        private readonly Dictionary<string, ContentRuleBuilder> contentRules;

        #region Constructors

        public DirectorySchemaBuilder(IAdmServiceContext serviceContext)
        {
            this.serviceContext = serviceContext;
            this.attributeTypes = new Dictionary<string, AttributeTypeBuilder>(StringComparer.OrdinalIgnoreCase);
            this.objectClasses = new Dictionary<string, ObjectClassBuilder>(StringComparer.OrdinalIgnoreCase);
            this.contentRules = new Dictionary<string, ContentRuleBuilder>(StringComparer.OrdinalIgnoreCase);
        }
        #endregion

        #region public properties

        public IAdmServiceContext ServiceContext
        {
            get { return this.serviceContext; }
        }


        public string ContextId
        {
            get { return this.contextId; }
        }


        public DateTime ModifyTimestamp
        {
            get { return this.modifyTimestamp; }
        }

        /// <summary>
        /// Seed value that the timestamp's hash is XORed with.
        /// </summary>
        protected const int ModifyTimestampHashInitValue = unchecked((int)0x7F);

        public virtual int ModifyTimestampHash
        {
            // Recomputed from the current timestamp on every read; an override here changes the
            // hash that DirectorySchema stores.
            get { return CalculateModifyTimestampHash(this.modifyTimestamp); }
        }


        #endregion public properties


        #region properties for derives classes

        /// <summary>
        /// Derived classes get the live dictionaries, so whatever they change is what GetAll and
        /// Build see.
        /// </summary>
        protected Dictionary<string, AttributeTypeBuilder> AttributeTypes
        {
            get { return this.attributeTypes; }
        }

        protected Dictionary<string, ObjectClassBuilder> ObjectClasses
        {
            get { return this.objectClasses; }
        }

        protected Dictionary<string, ContentRuleBuilder> ContentRules
        {
            get { return this.contentRules; }
        }


        #endregion properties for derives classes


        #region public API

        public ObjectClass[] GetAllObjectClasses(BuildSchemaContext context)
        {
            // The array is sized from Count and filled in the dictionary's enumeration order;
            // every builder is built with the shared context, so one builder that throws aborts
            // the whole schema build.
            ObjectClass[] result = new ObjectClass[this.objectClasses.Count];
            int i = 0;
            foreach (KeyValuePair<string, ObjectClassBuilder> pair in this.objectClasses)
            {
                result[i] = pair.Value.Build(context);
                i++;
            }

            return result;
        }


        public ObjectClassBuilder GetObjectClassBuilder(string name)
        {
            ObjectClassBuilder result;
            // The name match ignores case, and a miss returns null instead of throwing.
            if (!this.objectClasses.TryGetValue(name, out result))
            {
                return null;
            }

            return result;
        }


        public Boolean IsObjectClassBuilderAdded(string name)
        {
            return ObjectClasses.ContainsKey(name);
        }
        public ObjectClassBuilder[] GetAllObjectClassBuilders()
        {
            return System.Linq.Enumerable.ToArray(this.objectClasses.Values);
        }


        public ObjectClassBuilder AddObjectClass(ObjectClassBuilder objectClass)
        {
            // Dictionary.Add throws ArgumentException when a builder with the same name, ignoring
            // case, is already present; the builder passed in is returned so calls can be chained.
            this.objectClasses.Add(objectClass.Name, objectClass);
            return objectClass;
        }

        public ObjectClassBuilder AddObjectClass(string name, string oid, Guid guid)
        {
            var newOcBuilder = new ObjectClassBuilder(name, oid, guid);
            return this.AddObjectClass(newOcBuilder);
        }

        /// <summary>
        /// Registers the fixed name, OID and GUID through AddObjectClass, so calling it twice
        /// throws; the value returned is whatever the last Set call in the chain returns. The other
        /// AddObjectClass helpers below follow the same pattern and differ only in their values,
        /// their kind and whether they set an RDN attribute.
        /// </summary>
        public ObjectClassBuilder AddObjectClassTop()
        {
            var newOcBuilder =
                AddObjectClass("top", "2.5.6.0", ObjectClassGuids.Top)
                .SetKind(ObjectClassKind.Abstract)
                .SetDisplayName("Top")
                .SetIsSystemOnly(true);
            return newOcBuilder;
        }

        public ObjectClassBuilder AddObjectClassUser()
        {
            var newOcBuilder =
                AddObjectClass("user", "1.2.840.113556.1.5.9", ObjectClassGuids.User)
                .SetKind(ObjectClassKind.Structural);
            return newOcBuilder;
        }

        public ObjectClassBuilder AddObjectClassContact()
        {
            var newOcBuilder =
                AddObjectClass("contact", "1.2.840.113556.1.5.15", ObjectClassGuids.Contact)
                .SetKind(ObjectClassKind.Structural);
            return newOcBuilder;
        }

        public ObjectClassBuilder AddObjectClassGroup()
        {
            var newOcBuilder =
                AddObjectClass("group", "1.2.840.113556.1.5.8", ObjectClassGuids.Group)
                .SetKind(ObjectClassKind.Structural);
            return newOcBuilder;
        }

        public ObjectClassBuilder AddObjectClassContainer()
        {
            var newOcBuilder =
                AddObjectClass(
                    "container",
                    "1.2.840.113556.1.3.23",
                    ObjectClassGuids.Container).SetKind(ObjectClassKind.Structural);
            return newOcBuilder;
        }

        /// <summary>
        /// Besides the kind, sets "ou" as the RDN attribute; domain and domainDns set "dc" instead.
        /// </summary>
        public ObjectClassBuilder AddObjectClassOrganizationalUnit()
        {
            var newOcBuilder =
                AddObjectClass(
                    "organizationalUnit",
                    "2.5.6.5",
                    ObjectClassGuids.OrganizationalUnit)
                .SetRdnAttribute("ou")
                .SetKind(ObjectClassKind.Structural);
            return newOcBuilder;
        }


        /// <summary>
        /// Marked Abstract, while domainDns, which uses the same "dc" RDN attribute, is Structural.
        /// </summary>
        public ObjectClassBuilder AddObjectClassDomain()
        {
            var newOcBuilder =
                AddObjectClass(
                    "domain",
                    "1.2.840.113556.1.5.66",
                    ObjectClassGuids.Domain)
                .SetRdnAttribute("dc")
                .SetKind(ObjectClassKind.Abstract);
            return newOcBuilder;
        }

        public ObjectClassBuilder AddObjectClassDomainDns()
        {
            var newOcBuilder =
                AddObjectClass(
                    "domainDns",
                    "1.2.840.113556.1.5.67",
                    ObjectClassGuids.DomainDns)
                .SetKind(ObjectClassKind.Structural).SetRdnAttribute("dc");
            return newOcBuilder;
        }

        public AttributeType[] GetAllAttributeTypes(BuildSchemaContext context)
        {
            var result = new AttributeType[this.attributeTypes.Count];
            int i = 0;
            foreach (var pair in this.attributeTypes)
            {
                // Same pattern as GetAllObjectClasses: one freshly built item per builder, in
                // enumeration order.
                result[i] = pair.Value.Build(context);
                i++;
            }

            return result;
        }

        public AttributeTypeBuilder GetAttributeTypeBuilder(string name)
        {
            AttributeTypeBuilder result;
            if (this.attributeTypes.TryGetValue(name, out result))
            {
                return result;
            }

            return null;
        }

        public Boolean IsAttributeTypeBuilderAdded(string name)
        {
            return AttributeTypes.ContainsKey(name);
        }

        public AttributeTypeBuilder AddAttribute(AttributeTypeBuilder attributeBuilder)
        {
            // Throws ArgumentException on a duplicate name, whereas AppendAttributeTypes skips
            // duplicates.
            this.attributeTypes.Add(attributeBuilder.Name, attributeBuilder);
            return attributeBuilder;
        }

        public ContentRule[] GetAllContentRules(BuildSchemaContext context)
        {
            ContentRule[] result = new ContentRule[this.contentRules.Count];
            int i = 0;
            foreach (KeyValuePair<string, ContentRuleBuilder> pair in this.contentRules)
            {
                result[i] = pair.Value.Build(context);
                i++;
            }

            return result;
        }

        public ContentRuleBuilder GetContentRuleBuilder(string name)
        {
            ContentRuleBuilder result;
            if (!this.contentRules.TryGetValue(name, out result))
            {
                return null;
            }

            return result;
        }


        public ContentRuleBuilder AddContentRule(ContentRuleBuilder contentRuleBuilder)
        {
            this.contentRules.Add(contentRuleBuilder.Name, contentRuleBuilder);
            return contentRuleBuilder;
        }

        public ContentRuleBuilder AddContentRule(string name, string oid)
        {
            var newCrBuilder = new ContentRuleBuilder(name, oid);
            return this.AddContentRule(newCrBuilder);
        }


        /// <summary>
        /// The fluent setters return this and store their value without checks, so a null context
        /// id is kept as given.
        /// </summary>
        public DirectorySchemaBuilder SetModifyTimestamp(DateTime value)
        {
            this.modifyTimestamp = value;
            return this;
        }

        public DirectorySchemaBuilder SetContextId(string value)
        {
            this.contextId = value;
            return this;
        }

        /// <summary>
        /// Virtual, so a derived builder can override how the schema is produced.
        /// </summary>
        public virtual DirectorySchema Build()
        {
            return new DirectorySchema(this);
        }
        #endregion public API

        #region Append AttributeTypeBuilder objects to dictionary

        protected void AppendAttributeTypes(
            IReadOnlyList<AttributeType> attributesToAdd,
            params string[] additionalForestNames)
        {
            foreach (var attribute in attributesToAdd)
            {
                // A builder is created for every item, including ones that turn out to be
                // duplicates. The ArgumentException from Add marks a name already present,
                // ignoring case, and the existing builder is kept; ArgumentNullException derives
                // from ArgumentException, so a builder with a null name is dropped in the same
                // way. The additional forest names go to every builder.
                var newAttributeBuilder = new AttributeTypeBuilder(attribute, additionalForestNames);
                try
                {
                    this.attributeTypes.Add(newAttributeBuilder.Name, newAttributeBuilder);
                }
                catch (ArgumentException)
                {
                    // ignoring duplicates
                }
            }
        }

        #endregion

        #region Append ObjectClassBuilder objects to dictionary

        protected void AppendObjectClasses(
            IReadOnlyList<ObjectClass> objectClassesToAdd,
            params string[] additionalForestNames)
        {
            foreach (var objectClass in objectClassesToAdd)
            {
                // Follows the same keep-first rule as AppendAttributeTypes, and the second
                // constructor argument is null.
                var newObjectClassBuilder = new ObjectClassBuilder(
                    objectClass,
                    null,
                    additionalForestNames);

                try
                {
                    this.objectClasses.Add(newObjectClassBuilder.Name, newObjectClassBuilder);
                }
                catch (ArgumentException)
                {
                    // ignoring duplicates
                }
            }
        }

        #endregion

        #region Append ContentRuleBuilder objects to dictionary

        protected void AppendContentRules(
            IReadOnlyList<ContentRule> contentRulesToAdd,
            params string[] additionalForestNames)
        {
            foreach (var contentRule in contentRulesToAdd)
            {
                var newContentRuleBuilder = new ContentRuleBuilder(contentRule, null, additionalForestNames);

                try
                {
                    this.contentRules.Add(newContentRuleBuilder.Name, newContentRuleBuilder);
                }
                catch (ArgumentException)
                {
                    // ignoring duplicates
                }
            }
        }

        #endregion

        public static int CalculateModifyTimestampHash(DateTime modifyTimestamp)
        {
            // XORs 0x7F with DateTime's hash, which depends only on the tick count, so equal
            // timestamps give equal hashes; an unset timestamp of 0 ticks hashes to 0 and yields
            // 127.
            return ModifyTimestampHashInitValue ^ modifyTimestamp.GetHashCode();
        }
    }
}
