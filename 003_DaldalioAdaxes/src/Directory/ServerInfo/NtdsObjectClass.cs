/*
 * Holds one object class definition from an Active Directory (NTDS) schema, either parsed from an
 * LDAP search result entry or built from an init-info object. Its links to other schema items
 * (possible superiors, possible inferiors, auxiliary classes and the RDN attribute) start out as
 * name strings. FinalConstruct later swaps them for the NtdsObjectClass and NtdsAttributeType
 * objects resolved from the schema. Each linked list except possible inferiors has a BitArray of
 * the same length, where bit i says whether entry i came from the system-* variant of the
 * attribute; the User* and System* properties rely on these bits. Copy and merge constructors turn
 * resolved lists back into strings so the new instance can be finalized again, and merging
 * rebuilds every systemness bit by identifier.
 */
namespace Daldalio.Adaxes.Directory.ServerInfo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.DirectoryServices.Protocols;
    using System.Globalization;
    using System.Linq;
    using Directory;

    /// <summary>
    /// Represents object class type in NTDS directory service.
    /// </summary>
    [Serializable]
    public class NtdsObjectClass : LdapObjectClass
    {
        private string commonName;
        private string adminDisplayName;
        private Guid guid;
        private bool defunct;
        private bool systemOnly;
        /// <summary>
        /// Holds name strings until FinalConstruct and an NtdsObjectClass array afterwards. The
        /// typed properties cast the whole array, so they work only on the resolved form.
        /// </summary>
        private object[] possibleSuperiors;
        private object[] possibleInferiors;
        private object[] auxiliaryClasses;
        private string defaultSecurityDescriptor;
        /// <summary>
        /// Holds the rDNAttID string, or an identifier copied from another instance, until
        /// FinalConstruct; after that it holds the resolved NtdsAttributeType.
        /// </summary>
        private object rdnAttribute;
        private ObjectClassCategory category;
        private NtdsSystemFlags systemFlags;
        /// <summary>
        /// Bit i is set when entry i of the matching list came from the system-* LDAP attribute.
        /// Each array must stay as long as its list, because the User* and System* properties index
        /// both in step.
        /// </summary>
        private BitArray requiredAttributesSystemness;
        private BitArray optionalAttributesSystemness;
        private BitArray possibleSuperiorsSystemness;
        private BitArray auxiliaryClassesSystemness;
        /// <summary>
        /// Set only from init info or copied by LoadFrom; instances parsed from an entry keep the
        /// default false.
        /// </summary>
        private bool isArtificial;

        /// <summary>
        /// Initializes a new instance of the <see cref="NtdsObjectClass"/> class.
        /// </summary>
        /// <param name="entry">
        /// The search result ldap entry containing data describing this object class.
        /// </param>
        /// <param name="item">
        /// The parser item that is common for all ldap objects.
        /// </param>
        internal NtdsObjectClass(SearchResultEntry entry, SchemaParserItem item)
            : base(item)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            this.Initialize(entry);
        }

        /// <summary>
        /// Every systemness bit starts cleared here, so all list entries count as user additions.
        /// </summary>
        internal NtdsObjectClass(NtdsObjectClassInitInfo initInfo)
            : base(initInfo)
        {
            this.Initialize(initInfo);
        }

        /// <summary>
        /// Used by Clone; when the source is finalized, LoadFrom converts its references back to
        /// strings.
        /// </summary>
        internal NtdsObjectClass(NtdsObjectClass other)
            : base(other)
        {
            this.LoadFrom(other);
        }

        /// <summary>
        /// oc1 supplies the scalar fields and the starting lists, and oc2's possible superiors,
        /// inferiors and auxiliary classes are added to them. All four systemness arrays are then
        /// rebuilt against the resulting lists.
        /// </summary>
        internal NtdsObjectClass(NtdsObjectClass oc1, NtdsObjectClass oc2)
            : base(oc1, oc2)
        {
            LoadFrom(oc1);

            // A finalized oc2 holds class objects, so its lists are read through the typed
            // properties and turned into strings to match this instance's string lists; otherwise
            // its raw string fields are used directly.
            if (oc2.IsConstructionCompleted)
            {
                possibleSuperiors = Merge(possibleSuperiors, LdapSchemaItem.ToStringArray(oc2.PossibleSuperiors), StringComparer.OrdinalIgnoreCase);
                possibleInferiors = Merge(possibleInferiors, LdapSchemaItem.ToStringArray(oc2.PossibleInferiors), StringComparer.OrdinalIgnoreCase);
                auxiliaryClasses = Merge(auxiliaryClasses, LdapSchemaItem.ToStringArray(oc2.AuxiliaryClasses), StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                possibleSuperiors = Merge(possibleSuperiors, oc2.possibleSuperiors, StringComparer.OrdinalIgnoreCase);
                possibleInferiors = Merge(possibleInferiors, oc2.possibleInferiors, StringComparer.OrdinalIgnoreCase);
                auxiliaryClasses = Merge(auxiliaryClasses, oc2.auxiliaryClasses, StringComparer.OrdinalIgnoreCase);
            }

            // Positions in the merged lists need not match either source, so the old bit arrays
            // cannot be reused. Merge gathers every identifier flagged as system in either source
            // and marks the matching entries of the new list.
            requiredAttributesSystemness = Merge(
                GetRawRequiredAttributes(), oc1.requiredAttributesSystemness, oc1.GetRawRequiredAttributes(), oc1.IsConstructionCompleted,
                oc2.requiredAttributesSystemness, oc2.GetRawRequiredAttributes(), oc2.IsConstructionCompleted);

            optionalAttributesSystemness = Merge(
                GetRawOptionalAttributes(), oc1.optionalAttributesSystemness, oc1.GetRawOptionalAttributes(), oc1.IsConstructionCompleted,
                oc2.optionalAttributesSystemness, oc2.GetRawOptionalAttributes(), oc2.IsConstructionCompleted);

            possibleSuperiorsSystemness = Merge(
                possibleSuperiors, oc1.possibleSuperiorsSystemness, oc1.possibleSuperiors, oc1.IsConstructionCompleted,
                oc2.possibleSuperiorsSystemness, oc2.possibleSuperiors, oc2.IsConstructionCompleted);

            auxiliaryClassesSystemness = Merge(
                auxiliaryClasses, oc1.auxiliaryClassesSystemness, oc1.auxiliaryClasses, oc1.IsConstructionCompleted,
                oc2.auxiliaryClassesSystemness, oc2.auxiliaryClasses, oc2.IsConstructionCompleted);
        }

        /// <summary>
        /// Only the base constructor uses extraParents; this class copies everything else from oc.
        /// </summary>
        internal NtdsObjectClass(NtdsObjectClass oc, string[] extraParents)
            : base(oc, extraParents)
        {
            LoadFrom(oc);
        }

        /// <summary>
        /// Gets the common name of the object class.
        /// </summary>
        public string CommonName
        {
            get { return commonName; }
        }

        /// <summary>
        /// Gets the administartive name of the object class.
        /// </summary>
        public string AdminDisplayName
        {
            get { return adminDisplayName; }
        }

        /// <summary>
        /// Gets the unique identifier of the object class.
        /// </summary>
        public Guid Guid
        {
            get { return guid; }
        }

        /// <summary>
        /// Gets value indicating if the object class is obsolete.
        /// </summary>
        public bool IsDefunct
        {
            get { return defunct; }
        }

        /// <summary>
        /// Gets value indicating if only system can create objects of this class.
        /// </summary>
        public bool IsSystemOnly
        {
            get { return systemOnly; }
        }

        /// <summary>
        /// Checks for built-in attributes.
        /// </summary>
        public bool IsBuiltin
        {
            // True when the Category1 bit of systemFlags is set, whatever the other bits are.
            get { return (systemFlags & NtdsSystemFlags.Category1) != 0; }
        }

        /// <summary>
        /// Gets collection having all auxiliary classes associated with this object class.
        /// User's as well as system's auxiliary class sets were merged together.
        /// </summary>
        public ReadOnlyCollection<NtdsObjectClass> AuxiliaryClasses
        {
            get
            {
                // The cast succeeds only once FinalConstruct has replaced the string list with an
                // NtdsObjectClass array.
                return ToReadOnlyCollection((NtdsObjectClass[])auxiliaryClasses);
            }
        }

        /// <summary>
        /// Gets only user additions to the auxiliary class set.
        /// </summary>
        public ReadOnlyCollection<NtdsObjectClass> UserAuxiliaryClasses
        {
            get
            {
                // A missing list gives an empty result. Otherwise auxiliaryClassesSystemness must
                // be at least as long as the list, or the BitArray indexer throws.
                var array = this.auxiliaryClasses != null ? (NtdsObjectClass[])this.auxiliaryClasses : new NtdsObjectClass[0];
                var result = new List<NtdsObjectClass>(array.Length);

                for (int i = 0; i < array.Length; i++)
                {
                    // Example: classes [a, b, c] with bits [true, false, false] yield [b] here and
                    // [a] from SystemAuxiliaryClasses.
                    if (!this.auxiliaryClassesSystemness[i])
                    {
                        result.Add(array[i]);
                    }
                }

                return new ReadOnlyCollection<NtdsObjectClass>(result);
            }
        }

        /// <summary>
        /// Gets only system additions to the auxiliary class set.
        /// </summary>
        public ReadOnlyCollection<NtdsObjectClass> SystemAuxiliaryClasses
        {
            get
            {
                var array = this.auxiliaryClasses != null ? (NtdsObjectClass[])this.auxiliaryClasses : new NtdsObjectClass[0];
                var result = new List<NtdsObjectClass>(array.Length);

                for (int i = 0; i < array.Length; i++)
                {
                    if (this.auxiliaryClassesSystemness[i])
                    {
                        result.Add(array[i]);
                    }
                }

                return new ReadOnlyCollection<NtdsObjectClass>(result);
            }
        }

        /// <summary>
        /// Gets collection of all superior classes of this object class.
        /// </summary>
        public ReadOnlyCollection<NtdsObjectClass> Superiors
        {
            get
            {
                // The raw superiors list comes from the base class. Each element is cast on its
                // own, so every entry must already be a resolved NtdsObjectClass.
                var rawSuperiors = GetRawSuperiors();
                var count = rawSuperiors != null ? rawSuperiors.Length : 0;
                var array = new NtdsObjectClass[count];
                for (int i = 0; i < count; i++)
                {
                    array[i] = (NtdsObjectClass)rawSuperiors[i];
                }

                return new ReadOnlyCollection<NtdsObjectClass>(array);
            }
        }

        /// <summary>
        /// Gets collection of all attribute types that are required by this
        /// object class (or any of its superiors).
        /// </summary>
        public ReadOnlyCollection<NtdsAttributeType> RequiredAttributes
        {
            get
            {
                // Each raw entry is cast to NtdsAttributeType, so this only works after the base
                // class has resolved its attribute names. A null raw list gives an empty
                // collection.
                var rawAttrs = GetRawRequiredAttributes();
                var count = rawAttrs != null ? rawAttrs.Length : 0;
                var array = new NtdsAttributeType[count];
                for (int i = 0; i < count; i++)
                {
                    array[i] = (NtdsAttributeType)rawAttrs[i];
                }

                return new ReadOnlyCollection<NtdsAttributeType>(array);
            }
        }

        /// <summary>
        /// Gets collection of attributes which were added to
        /// the required attribute set by user.
        /// </summary>
        public ReadOnlyCollection<NtdsAttributeType> UserRequiredAttributes
        {
            get
            {
                var rawAttrs = GetRawRequiredAttributes();
                var count = rawAttrs != null ? rawAttrs.Length : 0;
                var attrs = new List<NtdsAttributeType>(count);
                for (int i = 0; i < count; i++)
                {
                    // Relies on requiredAttributesSystemness lining up with the raw list. Example:
                    // raw [cn, mail] with bits [true, false] gives [mail] here and [cn] from
                    // SystemRequiredAttributes.
                    if (!requiredAttributesSystemness[i])
                    {
                        attrs.Add((NtdsAttributeType)rawAttrs[i]);
                    }
                }

                return new ReadOnlyCollection<NtdsAttributeType>(attrs);
            }
        }

        /// <summary>
        /// Gets collection of attributes which were added to
        /// the required attribute set by the system.
        /// </summary>
        public ReadOnlyCollection<NtdsAttributeType> SystemRequiredAttributes
        {
            get
            {
                var rawAttrs = GetRawRequiredAttributes();
                var count = rawAttrs != null ? rawAttrs.Length : 0;
                var attrs = new List<NtdsAttributeType>(count);
                for (int i = 0; i < count; i++)
                {
                    if (requiredAttributesSystemness[i])
                    {
                        attrs.Add((NtdsAttributeType)rawAttrs[i]);
                    }
                }

                return new ReadOnlyCollection<NtdsAttributeType>(attrs);
            }
        }

        /// <summary>
        /// Gets collection of all attribute types that are optional for this
        /// object class (or any of its superiors).
        /// </summary>
        public ReadOnlyCollection<NtdsAttributeType> OptionalAttributes
        {
            get
            {
                var rawAttrs = GetRawOptionalAttributes();
                var count = rawAttrs != null ? rawAttrs.Length : 0;
                var array = new NtdsAttributeType[count];
                for (int i = 0; i < count; i++)
                {
                    array[i] = (NtdsAttributeType)rawAttrs[i];
                }

                return new ReadOnlyCollection<NtdsAttributeType>(array);
            }
        }

        /// <summary>
        /// Gets collection of attributes which were added
        /// to the optional attribute set by user.
        /// </summary>
        public ReadOnlyCollection<NtdsAttributeType> UserOptionalAttributes
        {
            get
            {
                var rawAttrs = GetRawOptionalAttributes();
                var count = rawAttrs != null ? rawAttrs.Length : 0;
                var attrs = new List<NtdsAttributeType>(count);
                for (int i = 0; i < count; i++)
                {
                    // Same positional pairing as for required attributes, using
                    // optionalAttributesSystemness.
                    if (!optionalAttributesSystemness[i])
                    {
                        attrs.Add((NtdsAttributeType)rawAttrs[i]);
                    }
                }

                return new ReadOnlyCollection<NtdsAttributeType>(attrs);
            }
        }

        /// <summary>
        /// Gets collection of attributes which were added
        /// to the optional attribute set by the system.
        /// </summary>
        public ReadOnlyCollection<NtdsAttributeType> SystemOptionalAttributes
        {
            get
            {
                var rawAttrs = GetRawOptionalAttributes();
                var count = rawAttrs != null ? rawAttrs.Length : 0;
                var attrs = new List<NtdsAttributeType>(count);
                for (int i = 0; i < count; i++)
                {
                    if (optionalAttributesSystemness[i])
                    {
                        attrs.Add((NtdsAttributeType)rawAttrs[i]);
                    }
                }

                return new ReadOnlyCollection<NtdsAttributeType>(attrs);
            }
        }

        /// <summary>
        /// Gets collection of possible superiors for this object class.
        /// User's as well as system's possible superiors were merged together.
        /// </summary>
        public ReadOnlyCollection<NtdsObjectClass> PossibleSuperiors
        {
            get
            {
                // The cast needs the resolved array that FinalConstruct produces.
                return ToReadOnlyCollection((NtdsObjectClass[])possibleSuperiors);
            }
        }

        /// <summary>
        /// Gets collection of possible superiors that were added to
        /// the generic set by user (by modifying possSuperiors attribute).
        /// </summary>
        public ReadOnlyCollection<NtdsObjectClass> UserPossibleSuperiors
        {
            get
            {
                var array = this.possibleSuperiors != null ? (NtdsObjectClass[])this.possibleSuperiors : new NtdsObjectClass[0];
                var result = new List<NtdsObjectClass>(array.Length);

                for (int i = 0; i < array.Length; i++)
                {
                    // Example: superiors [container, domain] with bits [false, true] gives
                    // [container] here and [domain] from SystemPossibleSuperiors.
                    if (!this.possibleSuperiorsSystemness[i])
                    {
                        result.Add(array[i]);
                    }
                }

                return new ReadOnlyCollection<NtdsObjectClass>(result);
            }
        }

        /// <summary>
        /// Gets collection of possible superiors that are allowed by system exclusively.
        /// </summary>
        public ReadOnlyCollection<NtdsObjectClass> SystemPossibleSuperiors
        {
            get
            {
                var array = this.possibleSuperiors != null ? (NtdsObjectClass[])this.possibleSuperiors : new NtdsObjectClass[0];
                var result = new List<NtdsObjectClass>(array.Length);

                for (int i = 0; i < array.Length; i++)
                {
                    if (this.possibleSuperiorsSystemness[i])
                    {
                        result.Add(array[i]);
                    }
                }

                return new ReadOnlyCollection<NtdsObjectClass>(result);
            }
        }

        /// <summary>
        /// Gets collection of possible inferiors for this object class.
        /// </summary>
        public ReadOnlyCollection<NtdsObjectClass> PossibleInferiors
        {
            get
            {
                // Possible inferiors have no systemness array, so there is no user/system split
                // for them.
                return ToReadOnlyCollection((NtdsObjectClass[])possibleInferiors);
            }
        }

        /// <summary>
        /// Gets the default security desriptor SDDL string for
        /// objects of this class.
        /// </summary>
        public string DefaultSecurityDescriptorSddl
        {
            get { return defaultSecurityDescriptor; }
        }

        /// <summary>
        /// Gets the attribute that can be used as RDN with
        /// objects of this class.
        /// </summary>
        public NtdsAttributeType RdnAttribute
        {
            // The cast works only after FinalConstruct has replaced the stored string with an
            // attribute type object.
            get { return (NtdsAttributeType)rdnAttribute; }
        }

        /// <summary>
        /// Gets the object class category.
        /// </summary>
        public ObjectClassCategory Category
        {
            get { return category; }
        }

        /// <summary>
        /// Gets the raw flags associated with this object class.
        /// </summary>
        public NtdsSystemFlags SystemFlags
        {
            get { return systemFlags; }
        }

        /// <summary>
        /// Gets whether this object class was added programmatically, using RegisterClass*
        /// method.
        /// </summary>
        public bool IsArtificial
        {
            get { return isArtificial; }
        }

        /// <summary>
        /// Determines whether the first list of superiors contains the "leaf" class.
        /// </summary>
        /// <param name="superiors">
        /// The collection of superiors of the class to analyze.
        /// </param>
        /// <returns>
        /// The value of <see langword="true" />, if the "leaf" class appeared
        /// in the hierarchical path of superiors before "top" class, otherwise - <see langword="false" />.
        /// </returns>
        public static bool IsLeafClass(ReadOnlyCollection<NtdsObjectClass> superiors)
        {
            if (superiors == null)
            {
                throw new ArgumentNullException("superiors");
            }

            // return if we find "leaf"
            // return not if "top" comes before "leaf" or we pass root
            foreach (var item in superiors)
            {
                // Walks depth-first through each superior and its own superiors. Reaching "leaf"
                // gives true, while reaching "top" ends the whole search with false, even if later
                // items would lead to "leaf". Example: [user], whose superiors are [leaf], returns
                // true through the recursion; [top, leaf] returns false at the first item.
                if (item.Name.Equals("leaf", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (item.Name.Equals("top", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                // The recursion reads Superiors, so every class on the path must already be
                // finalized.
                if (IsLeafClass(item.Superiors))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finalizes the construction of the object.
        /// All references that came from the schema (during load) must be
        /// resolved and replaced with references to actual objects.
        /// </summary>
        /// <param name="schema">The <see cref="ILdapSchema" /> instance.</param>
        protected internal override void FinalConstruct(ILdapSchema schema)
        {
            // Base resolution runs first. The three name lists are then looked up one by one, in
            // order, so the systemness bits stay aligned with their entries.
            base.FinalConstruct(schema);

            // Every lookup below goes through this INtdsSchema view of the schema.
            var s = schema as INtdsSchema;
            this.possibleSuperiors = ToNtdsObjectClassArray(this.possibleSuperiors, s);
            this.possibleInferiors = ToNtdsObjectClassArray(this.possibleInferiors, s);
            this.auxiliaryClasses = ToNtdsObjectClassArray(this.auxiliaryClasses, s);

            // A class without rDNAttID gets the cn attribute as its RDN attribute.
            if (this.rdnAttribute != null)
            {
                this.rdnAttribute = s.GetAttributeType((string)this.rdnAttribute);
            }
            else
            {
                this.rdnAttribute = s.GetAttributeType("cn");
            }
        }

        /// <inheritdoc />
        protected internal override LdapSchemaItem Clone()
        {
            return new NtdsObjectClass(this);
        }

        /// <inheritdoc />
        protected internal override LdapSchemaItem Merge(LdapSchemaItem item)
        {
            // The partner is cast with "as", and the merge constructor reads its fields, so the
            // item must be an NtdsObjectClass.
            return new NtdsObjectClass(this, item as NtdsObjectClass);
        }

        /// <summary>
        /// Appends the artificial class names to the possible inferiors and possible superiors
        /// lists wherever realObjectClass appears in them. This works only while the lists still
        /// hold strings.
        /// </summary>
        internal void AddLinksToArtificialObjectClasses(string realObjectClass, string[] artificialObjectClasses)
        {
            if (this.possibleInferiors != null)
            {
                this.possibleInferiors = AddLinksToArtificialObjectClasses(realObjectClass, artificialObjectClasses,
                    this.possibleInferiors);
            }

            if (this.possibleSuperiors != null)
            {
                var result = AddLinksToArtificialObjectClasses(realObjectClass, artificialObjectClasses,
                    this.possibleSuperiors);
                // The appended entries need bits too. The new BitArray starts all false, and the
                // old bits are copied to the front, so the artificial names count as user
                // additions. Example: superiors [a, b] with bits [true, false], real class b and
                // artificial [x] give [a, b, x] with bits [true, false, false].
                if (result.Length != this.possibleSuperiors.Length)
                {
                    var systemness = new BitArray(result.Length);
                    for (int i = 0; i < this.possibleSuperiorsSystemness.Count; i++)
                    {
                        systemness.Set(i, this.possibleSuperiorsSystemness.Get(i));
                    }

                    this.possibleSuperiorsSystemness = systemness;
                }

                this.possibleSuperiors = result;
            }
        }

        /// <summary>
        /// Resolves each name through the schema, keeping order. A null input stays null, and each
        /// element must be a string.
        /// </summary>
        internal static NtdsObjectClass[] ToArray(object[] items, INtdsSchema schema)
        {
            NtdsObjectClass[] array = null;
            if (items != null)
            {
                array = new NtdsObjectClass[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    array[i] = schema.GetObjectClass((string)items[i]);
                }
            }

            return array;
        }

        /// <summary>
        /// Hands out the live field with no copy or cast. The caller sees names or class objects,
        /// depending on whether FinalConstruct has run.
        /// </summary>
        internal object[] GetPossibleInferiorsUnsafe()
        {
            return this.possibleInferiors;
        }

        internal object[] GetPossibleSuperiorsUnsafe()
        {
            return this.possibleSuperiors;
        }

        /// <summary>
        /// Stops at the first non-string element and returns the array unchanged, so a list already
        /// holding class objects is left alone. On the first case-insensitive match, the artificial
        /// names are appended once after a copy of the whole list; with no match, the same array
        /// instance comes back.
        /// </summary>
        private static object[] AddLinksToArtificialObjectClasses(string realObjectClass, string[] artificialObjectClasses, object[] array)
        {
            foreach (var item in array)
            {
                var name = item as string;
                if (name == null)
                {
                    return array;
                }

                if (StringComparer.OrdinalIgnoreCase.Equals(name, realObjectClass))
                {
                    var result = new object[array.Length + artificialObjectClasses.Length];
                    array.CopyTo(result, 0);
                    artificialObjectClasses.CopyTo(result, array.Length);
                    return result;
                }
            }

            return array;
        }

        /// <summary>
        /// Returns null, never an empty array, when the attribute is absent or has no values;
        /// values keep their LDAP order.
        /// </summary>
        private static string[] ToStringArray(DirectoryAttribute attribute)
        {
            string[] array = null;
            if (attribute != null && attribute.Count > 0)
            {
                array = new string[attribute.Count];
                for (int i = 0; i < attribute.Count; i++)
                {
                    array[i] = attribute[i].ToString();
                }
            }

            return array;
        }

        /// <summary>
        /// Used by FinalConstruct; a null list stays null, so an absent list remains absent after
        /// resolution.
        /// </summary>
        private static NtdsObjectClass[] ToNtdsObjectClassArray(object[] items, INtdsSchema schema)
        {
            NtdsObjectClass[] array = null;
            if (items != null)
            {
                array = new NtdsObjectClass[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    array[i] = schema.GetObjectClass((string)items[i]);
                }
            }

            return array;
        }

        private void Initialize(SearchResultEntry entry)
        {
            // cn, schemaIDGUID and objectClassCategory are read without null checks, so the entry
            // must carry all three. schemaIDGUID must be 16 bytes for the Guid constructor.
            this.commonName = entry.Attributes["cn"][0].ToString();
            this.guid = new Guid((byte[])entry.Attributes["schemaIDGUID"][0]);
            // The category is parsed as a culture-invariant integer and cast straight to the enum.
            this.category = (ObjectClassCategory)int.Parse(entry.Attributes["objectClassCategory"][0].ToString(), CultureInfo.InvariantCulture);

            var attribute = entry.Attributes["adminDisplayName"];
            if (attribute != null)
            {
                this.adminDisplayName = attribute[0].ToString();
            }

            attribute = entry.Attributes["isDefunct"];
            if (attribute != null)
            {
                // bool.Parse ignores case, so the LDAP values TRUE and FALSE both parse; an absent
                // attribute leaves false.
                this.defunct = bool.Parse(attribute[0].ToString());
            }

            attribute = entry.Attributes["systemOnly"];
            if (attribute != null)
            {
                this.systemOnly = bool.Parse(attribute[0].ToString());
            }

            attribute = entry.Attributes["possibleInferiors"];
            this.possibleInferiors = ToStringArray(attribute);

            // The user and system variants are read separately and combined by Join. The system
            // variant is read again below to set the systemness bits.
            attribute = entry.Attributes["possSuperiors"];
            var possSuperiors = ToStringArray(attribute);
            attribute = entry.Attributes["systemPossSuperiors"];
            var systemPossSuperiors = ToStringArray(attribute);
            this.possibleSuperiors = Join(possSuperiors, systemPossSuperiors);

            attribute = entry.Attributes["auxiliaryClass"];
            var auxiliaryClassArray = ToStringArray(attribute);
            attribute = entry.Attributes["systemAuxiliaryClass"];
            var systemAuxiliaryClassArray = ToStringArray(attribute);
            this.auxiliaryClasses = Join(auxiliaryClassArray, systemAuxiliaryClassArray);

            attribute = entry.Attributes["defaultSecurityDescriptor"];
            if (attribute != null)
            {
                this.defaultSecurityDescriptor = attribute[0].ToString();
            }

            // Stored as the raw string; FinalConstruct resolves it or falls back to cn.
            attribute = entry.Attributes["rDNAttID"];
            if (attribute != null)
            {
                this.rdnAttribute = attribute[0].ToString();
            }

            attribute = entry.Attributes["systemFlags"];
            if (attribute != null)
            {
                this.systemFlags = (NtdsSystemFlags)int.Parse(attribute[0].ToString(), CultureInfo.InvariantCulture);
            }

            // Systemness comes last because each bit array is sized from its list and matched
            // against it, so every list must already be set. The optional and required attribute
            // lists come from the base class.
            this.optionalAttributesSystemness = GetAttributeSystemness(entry, "systemMayContain", GetRawOptionalAttributes());
            this.requiredAttributesSystemness = GetAttributeSystemness(entry, "systemMustContain", GetRawRequiredAttributes());
            this.auxiliaryClassesSystemness = GetAttributeSystemness(entry, "systemAuxiliaryClass", this.auxiliaryClasses);
            this.possibleSuperiorsSystemness = GetAttributeSystemness(entry, "systemPossSuperiors", this.possibleSuperiors);
        }

        private void Initialize(NtdsObjectClassInitInfo initInfo)
        {
            this.commonName = initInfo.CommonName;
            this.adminDisplayName = initInfo.AdminDisplayName;
            this.guid = initInfo.Guid;
            this.defunct = initInfo.Defunct;
            this.category = initInfo.Category;
            this.systemOnly = initInfo.SystemOnly;
            this.possibleSuperiors = ToObjectArraySafe(initInfo.PossibleSuperiors);
            this.possibleInferiors = ToObjectArraySafe(initInfo.PossibleInferiors);
            this.auxiliaryClasses = ToObjectArraySafe(initInfo.AuxiliaryClasses);
            this.defaultSecurityDescriptor = initInfo.DefaultSecurityDescriptor;
            this.rdnAttribute = initInfo.RdnAttribute;
            this.systemFlags = initInfo.SystemFlags;

            // ToObjectArraySafe gives empty lists rather than null, and the raw attribute lists
            // are defaulted with ??. The Length reads here therefore never meet null, unlike the
            // entry path, where a missing attribute leaves a list null.
            var requiredAttributesCount = (this.GetRawRequiredAttributes() ?? new object[0]).Length;
            this.optionalAttributesSystemness = new BitArray((this.GetRawOptionalAttributes() ?? new object[0]).Length, false);
            this.requiredAttributesSystemness = new BitArray(requiredAttributesCount, false);
            this.auxiliaryClassesSystemness = new BitArray(this.auxiliaryClasses.Length, false);
            this.possibleSuperiorsSystemness = new BitArray(this.possibleSuperiors.Length, false);
            this.isArtificial = initInfo.IsArtificial;
        }

        /// <summary>
        /// Bit j is set when entry j equals, ignoring case, any value of the named system
        /// attribute; only the first matching position is marked. Example: list [a, b, c] and
        /// system values [B] give [false, true, false]. The list's runtime type must be string[],
        /// and a null list gives an empty BitArray.
        /// </summary>
        private static BitArray GetAttributeSystemness(SearchResultEntry entry, string attributeName, object[] attributes)
        {
            var array = attributes != null ? (string[])attributes : new string[0];
            var systemness = new BitArray(array.Length, false);
            var directoryAttribute = entry.Attributes[attributeName];
            if (directoryAttribute != null)
            {
                for (int i = 0; i < directoryAttribute.Count; i++)
                {
                    var name = directoryAttribute[i].ToString();

                    for (int j = 0; j < array.Length; j++)
                    {
                        if (array[j].Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
                            systemness[j] = true;
                            break;
                        }
                    }
                }
            }

            return systemness;
        }

        /// <summary>
        /// Missing lists become empty object arrays, so later Length reads do not meet null.
        /// </summary>
        private static object[] ToObjectArraySafe(string[] strArray)
        {
            return strArray != null ? strArray.ToArray<object>() : new object[0];
        }

        private void LoadFrom(NtdsObjectClass other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            this.commonName = other.commonName;
            this.adminDisplayName = other.adminDisplayName;
            this.guid = other.guid;
            this.defunct = other.defunct;
            this.systemOnly = other.systemOnly;

            // A finalized source holds objects, so its lists and RDN attribute are turned back
            // into identifier strings. The copy then starts in unresolved form and must go through
            // FinalConstruct.
            if (other.IsConstructionCompleted)
            {
                this.possibleSuperiors = LdapSchemaItem.ToStringArray(other.PossibleSuperiors);
                this.possibleInferiors = LdapSchemaItem.ToStringArray(other.PossibleInferiors);
                this.auxiliaryClasses = LdapSchemaItem.ToStringArray(other.AuxiliaryClasses);
                this.rdnAttribute = other.RdnAttribute.ObjectIdentifier;
            }
            else
            {
                // Unfinalized lists are shared with the source by reference, not copied.
                this.possibleSuperiors = other.possibleSuperiors;
                this.possibleInferiors = other.possibleInferiors;
                this.auxiliaryClasses = other.auxiliaryClasses;
                this.rdnAttribute = other.rdnAttribute;
            }

            this.defaultSecurityDescriptor = other.defaultSecurityDescriptor;
            this.category = other.category;
            this.systemFlags = other.systemFlags;
            this.isArtificial = other.isArtificial;

            // The bit arrays are shared with the source by reference. The merge constructor
            // replaces them, and AddLinksToArtificialObjectClasses installs a new array rather
            // than editing the shared one when the length changes.
            this.requiredAttributesSystemness = other.requiredAttributesSystemness;
            this.optionalAttributesSystemness = other.optionalAttributesSystemness;
            this.possibleSuperiorsSystemness = other.possibleSuperiorsSystemness;
            this.auxiliaryClassesSystemness = other.auxiliaryClassesSystemness;
        }

        /// <summary>
        /// Rebuilds a systemness array for a merged list. Identifiers flagged as system in either
        /// source are gathered case-insensitively: from ObjectIdentifier when that source is
        /// finalized, and from the string itself otherwise. Each merged entry found among them gets
        /// its bit set. Example: oc1 [X, Y] with bits [true, false] and oc2 [Z] with bit [true],
        /// merged as [X, Y, Z], give [true, false, true].
        /// </summary>
        private static BitArray Merge(
            object[] merged,
            BitArray sness1, object[] objects1, bool constructed1,
            BitArray sness2, object[] objects2, bool constructed2)
        {
            // A null or empty merged list yields an empty BitArray, which matches a list of length
            // zero.
            if (merged == null || merged.Length == 0)
            {
                return new BitArray(0);
            }

            var systemObjects = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (objects1 != null)
            {
                for (int i = 0; i < objects1.Length; i++)
                {
                    if (sness1[i])
                    {
                        string value = constructed1 ? ((LdapSchemaItem)objects1[i]).ObjectIdentifier : (string)objects1[i];
                        systemObjects[value] = value;
                    }
                }
            }

            if (objects2 != null)
            {
                for (int i = 0; i < objects2.Length; i++)
                {
                    if (sness2[i])
                    {
                        string value = constructed2 ? ((LdapSchemaItem)objects2[i]).ObjectIdentifier : (string)objects2[i];
                        systemObjects[value] = value;
                    }
                }
            }

            var result = new BitArray(merged.Length);
            for (int i = 0; i < merged.Length; i++)
            {
                // Merged entries are cast to string, so the merged list must still be in name
                // form.
                string item = (string)merged[i];
                if (systemObjects.ContainsKey(item))
                {
                    result[i] = true;
                }
            }

            return result;
        }
    }
}
