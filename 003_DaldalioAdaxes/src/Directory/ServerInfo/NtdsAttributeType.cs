/*
 * Represents one attribute definition read from the Active Directory schema, built on the generic
 * LDAP attribute type of the base class. The constructor that takes a search result entry fills
 * every NTDS-specific field once, in Initialize. After that, the values are exposed through
 * read-only properties; only the syntax and the linked attribute have internal setters. The
 * searchFlags and systemFlags integers are stored whole, and several boolean properties each test
 * a single bit of them. Clone and Merge create new instances whose NTDS-specific fields are copied
 * by InitFrom.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Globalization;

using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
    /// <summary>
    /// Defines an AD attribute in the AD schema.
    /// </summary>
    [Serializable]
    public class NtdsAttributeType : LdapAttributeType
    {
        /// <summary>
        /// Assigned by reference in InitFrom, so a clone or merge result shares this same syntax
        /// object with its source.
        /// </summary>
        private NtdsAttributeSyntax attributeSyntax;

        private string commonName;
        private string adminDisplayName;

        private Guid guid;

        private bool defunct;
        private bool memberOfPartialAttributeSet;
        private bool systemOnly;
        /// <summary>
        /// Paired with linkId so that an absent linkID can be told apart from a stored 0. The
        /// rangeLower and rangeUpper pairs below follow the same pattern.
        /// </summary>
        private bool linkIdExist;
        private int linkId;
        /// <summary>
        /// Initialize does not set this field, so it stays null until something assigns it through
        /// the internal setter of Link.
        /// </summary>
        private NtdsAttributeType link;

        private NtdsSearchFlags searchFlags;
        private NtdsSystemFlags systemFlags;

        private bool rangeLowerExist;
        private int rangeLower;
        private bool rangeUpperExist;
        private int rangeUpper;

        /// <summary>
        /// Holds either the value configured for this attribute's name or, when there is none, the
        /// readability of the syntax object (see the end of Initialize).
        /// </summary>
        private bool humanReadable;

        internal NtdsAttributeType(SearchResultEntry entry, SchemaParserItem parserItem)
            : base(parserItem)
        {
            // Rejects a null entry before Initialize starts indexing its attributes.
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            Initialize(entry);
        }

        internal NtdsAttributeType(NtdsAttributeType other)
            : base(other)
        {
            InitFrom(other);
        }

        /// <summary>
        /// The base class combines the two items. All NTDS-specific fields are taken from at1
        /// alone, so no NTDS-specific value of at2 reaches the result.
        /// </summary>
        internal NtdsAttributeType(NtdsAttributeType at1, NtdsAttributeType at2)
            : base(at1, at2)
        {
            InitFrom(at1);
        }

        /// <summary>
        /// Syntax of the attribute.
        /// </summary>
        public NtdsAttributeSyntax NtdsAttributeSyntax
        {
            get
            {
                return attributeSyntax;
            }
            internal set
            {
                attributeSyntax = value;
            }
        }

        /// <summary>
        /// 'cn' attribute of the attribute in the AD schema.
        /// </summary>
        public string CommonName
        {
            get
            {
                return commonName;
            }
        }

        /// <summary>
        /// 'adminDisplayName' attribute of the attribute in the AD schema.
        /// </summary>
        public string AdminDisplayName
        {
            get
            {
                return adminDisplayName;
            }
        }

        /// <summary>
        /// 'schemaIDGUID' attribute of the attribute in the AD schema.
        /// </summary>
        public Guid Guid
        {
            get
            {
                return guid;
            }
        }

        /// <summary>
        /// 'isDefunct' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsDefunct
        {
            get
            {
                return defunct;
            }
        }

        /// <summary>
        /// 'systemOnly' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsSystemOnly
        {
            get
            {
                return systemOnly;
            }
        }

        /// <summary>
        /// 'linkID' attribute of the attribute in the AD schema.
        /// </summary>
        public int? LinkId
        {
            get
            {
                // Returns null when the entry had no linkID and the stored number otherwise,
                // including 0.
                if (linkIdExist)
                {
                    return linkId;
                }

                return null;
            }
        }

        /// <summary>
        /// Neither the entry-based constructor nor InitFrom sets this property, so it is null
        /// unless assigned through the internal setter.
        /// </summary>
        public NtdsAttributeType Link
        {
            get
            {
                return link;
            }
            internal set
            {
                link = value;
            }
        }

        /// <summary>
        /// 'searchFlags' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsInAnr
        {
            get
            {
                // Each searchFlags property is true when its bit is set, whatever the other bits
                // are. An entry without searchFlags leaves the field at 0, so all of them return
                // false.
                return (searchFlags & NtdsSearchFlags.InAnr) != 0;
            }
        }

        /// <summary>
        /// 'searchFlags' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsIndexed
        {
            get
            {
                return (searchFlags & NtdsSearchFlags.Indexed) != 0;
            }
        }

        /// <summary>
        /// 'searchFlags' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsIndexedPerContainer
        {
            get
            {
                return (searchFlags & NtdsSearchFlags.IndexedPerContainer) != 0;
            }
        }

        /// <summary>
        /// 'searchFlags' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsKeeptInTombstone
        {
            get
            {
                return (searchFlags & NtdsSearchFlags.TombstoneKeept) != 0;
            }
        }

        /// <summary>
        /// 'searchFlags' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsTupleIndexed
        {
            get
            {
                return (searchFlags & NtdsSearchFlags.TupleIndexed) != 0;
            }
        }
        
        /// <summary>
        /// 'isMemberOfPartialAttributeSet' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsInGlobalCatalog
        {
            get
            {
                return memberOfPartialAttributeSet;
            }
        }

        /// <summary>
        /// 'systemFlags' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsReplicated
        {
            get
            {
                // Same bit test against systemFlags. Without a systemFlags value in the entry the
                // field is 0 and these properties return false.
                return (systemFlags & NtdsSystemFlags.Replicated) != 0;
            }
        }

        /// <summary>
        /// 'systemFlags' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsConstructed
        {
            get
            {
                return (systemFlags & NtdsSystemFlags.Constructed) != 0;
            }
        }

        /// <summary>
        /// 'systemFlags' attribute of the attribute in the AD schema.
        /// </summary>
        public bool IsBuiltin
        {
            get
            {
                return (systemFlags & NtdsSystemFlags.Category1) != 0;
            }
        }

        /// <summary>
        /// 'rangeLower' attribute of the attribute in the AD schema.
        /// </summary>
        public int? RangeLower
        {
            get
            {
                // For example, a stored rangeLower of "1" yields 1, while an entry without
                // rangeLower yields null rather than 0.
                if (rangeLowerExist)
                {
                    return rangeLower;
                }

                return null;
            }
        }

        /// <summary>
        /// 'rangeUpper' attribute of the attribute in the AD schema.
        /// </summary>
        public int? RangeUpper
        {
            get
            {
                if (rangeUpperExist)
                {
                    return rangeUpper;
                }

                return null;
            }
        }

        /// <summary>
        /// NTDS 'systemFlags' attribute value.
        /// </summary>
        public NtdsSystemFlags SystemFlags
        {
            get
            {
                return systemFlags;
            }
        }

        /// <summary>
        /// NTDS 'searchFlags' attribute value.
        /// </summary>
        public NtdsSearchFlags SearchFlags
        {
            get
            {
                return searchFlags;
            }
        }

        /// <summary>
        /// Reflects the value decided at the end of Initialize: the configured override if one
        /// exists, otherwise the syntax's own readability.
        /// </summary>
        public bool IsHumanReadable
        {
            get
            {
                return humanReadable;
            }
        }

        /// <summary>
        /// The copy constructor lets the base class copy its own state while InitFrom copies the
        /// NTDS-specific fields.
        /// </summary>
        protected internal override LdapSchemaItem Clone()
        {
            return new NtdsAttributeType(this);
        }

        protected internal override LdapSchemaItem Merge(LdapSchemaItem item)
        {
            // When item is not an NtdsAttributeType, the as cast yields null and that null is
            // passed to the base as the second item. The NTDS-specific fields still come only from
            // this instance.
            return new NtdsAttributeType(this, item as NtdsAttributeType);
        }

        private void Initialize(SearchResultEntry entry)
        {
            // The cn, schemaIDGUID, attributeSyntax and oMSyntax values are read without a
            // presence check, so the entry must carry them. Here and below, only the first value
            // of each attribute is used.
            commonName = entry.Attributes["cn"][0].ToString();

            byte[] binaryGuid = LdapSearchHelper.GetBinaryValue(entry, "schemaIDGUID", true);
            // The Guid(byte[]) constructor accepts exactly 16 bytes, so the schemaIDGUID value
            // must be 16 bytes long or this throws.
            guid = new Guid(binaryGuid);

            string syntaxOid = entry.Attributes["attributeSyntax"][0].ToString();
            // Invariant culture makes the numeric text parse the same way under any machine
            // locale; every Int32.Parse below does the same.
            int xomSyntax = Int32.Parse(
                entry.Attributes["oMSyntax"][0].ToString(),
                CultureInfo.InvariantCulture
                );

            DirectoryAttribute attr;

            // From here on each attribute is optional. A missing one leaves its field at the type
            // default: null, false or 0.
            attr = entry.Attributes["adminDisplayName"];
            if (attr != null)
            {
                this.adminDisplayName = attr[0].ToString();
            }

            attr = entry.Attributes["isDefunct"];
            if (attr != null)
            {
                // Boolean.Parse ignores case, so LDAP's TRUE and FALSE are accepted. Any other
                // text throws FormatException.
                defunct = Boolean.Parse(attr[0].ToString());
            }

            attr = entry.Attributes["systemOnly"];
            if (attr != null)
            {
                systemOnly = Boolean.Parse(attr[0].ToString());
            }

            attr = entry.Attributes["linkID"];
            if (attr != null)
            {
                linkIdExist = true;
                linkId = Int32.Parse(
                    attr[0].ToString(),
                    CultureInfo.InvariantCulture
                    );
            }

            attr = entry.Attributes["searchFlags"];
            if (attr != null)
            {
                // The cast into the flags enum is unchecked, so bits the enum does not name are
                // kept and remain visible through SearchFlags.
                searchFlags = (NtdsSearchFlags)Int32.Parse(
                    attr[0].ToString(),
                    CultureInfo.InvariantCulture
                    );
            }

            attr = entry.Attributes["systemFlags"];
            if (attr != null)
            {
                systemFlags = (NtdsSystemFlags)Int32.Parse(
                    attr[0].ToString(),
                    CultureInfo.InvariantCulture
                    );
            }

            attr = entry.Attributes["rangeLower"];
            if (attr != null)
            {
                rangeLowerExist = true;
                rangeLower = Int32.Parse(
                    attr[0].ToString(),
                    CultureInfo.InvariantCulture
                    );
            }

            attr = entry.Attributes["rangeUpper"];
            if (attr != null)
            {
                rangeUpperExist = true;
                rangeUpper = Int32.Parse(
                    attr[0].ToString(),
                    CultureInfo.InvariantCulture
                    );
            }

            attr = entry.Attributes["description"];
            if (attr != null)
            {
                // Stored in the Description property, which belongs to the base class, rather than
                // in a field of this class.
                this.Description = attr[0].ToString();
            }

            attr = entry.Attributes["isMemberOfPartialAttributeSet"];
            if (attr != null)
            {
                memberOfPartialAttributeSet = Boolean.Parse(attr[0].ToString());
            }

            byte[] xomObjectClass = null;

            attr = entry.Attributes["oMObjectClass"];
            if (attr != null)
            {
                // Requesting byte[] through GetValues returns the raw bytes instead of a string
                // conversion. The variable stays null when the entry has no oMObjectClass, and
                // that null is what Acquire receives.
                xomObjectClass = (byte[])attr.GetValues(typeof(byte[]))[0];
            }

            // The syntax object is obtained from three values together: the attributeSyntax OID,
            // the oMSyntax number and the raw object class bytes.
            attributeSyntax = NtdsAttributeSyntax.Acquire(syntaxOid, xomSyntax, xomObjectClass);

            // When the schema configuration has a value for this name, it is written straight into
            // humanReadable through the out argument. Only when the call returns false does the
            // syntax's default replace it.
            if (SchemaConfig.Instance.GetHumanReadability(Name, out humanReadable) == false)
            {
                humanReadable = attributeSyntax.IsHumanReadable;
            }
        }

        /// <summary>
        /// Copies every NTDS-specific value field by field from other and throws
        /// ArgumentNullException when other is null.
        /// </summary>
        private void InitFrom(NtdsAttributeType other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            this.attributeSyntax = other.attributeSyntax;

            this.commonName = other.commonName;
            this.adminDisplayName = other.adminDisplayName;

            this.guid = other.guid;

            this.defunct = other.defunct;
            this.memberOfPartialAttributeSet = other.memberOfPartialAttributeSet;
            this.systemOnly = other.systemOnly;
            this.linkIdExist = other.linkIdExist;
            this.linkId = other.linkId;

            this.searchFlags = other.searchFlags;
            this.systemFlags = other.systemFlags;

            this.rangeLowerExist = other.rangeLowerExist;
            this.rangeLower = other.rangeLower;

            this.rangeUpperExist = other.rangeUpperExist;
            this.rangeUpper = other.rangeUpper;

            this.humanReadable = other.humanReadable;
        }
    }
}
