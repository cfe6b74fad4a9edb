/*
 * Models LDAP schema definitions (object identifier, names, description, obsolete flag and
 * extensions) as an abstract base with a structure-rule subclass. Items are built from parsed
 * schema data and hold references to other items as OID strings until FinalConstruct resolves them
 * against an ILdapSchema. The typed accessors that cast those references, such as NameForm and
 * Superiors, therefore only work after that call. Clone turns resolved references back into OIDs
 * so the copy can be finalized against another schema. Two definitions with the same OID can be
 * combined, and equality is decided by OID alone.
 */
using System;
using System.Text;
using System.Resources;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.Protocols;
using System.Security.Permissions;

using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Directory.ServerInfo
{
    #region Abstract Schema Classes
    #region LdapSchemaItem

    /// <summary>
    /// Base for every schema definition; it keeps the fields common to all item kinds and the
    /// helpers subclasses use to copy, merge and print them.
    /// </summary>
    [Serializable]
    public abstract class LdapSchemaItem
    {
        private string oid;
        private string description;
        /// <summary>
        /// Null when the item has no names; the public properties turn null into an empty
        /// collection.
        /// </summary>
        private string[] names;
        private Boolean obsolete;
        /// <summary>
        /// Null when there are no extensions, so that Extensions and ExtensionsToString can treat
        /// absence and emptiness alike.
        /// </summary>
        private LdapSchemaExtension[] extensions;

        /// <summary>
        /// Set only by the base FinalConstruct, so it reports whether reference resolution has run.
        /// </summary>
        private Boolean constructionComplete;

        #region Construction and cloning
        #region FinalConstruct()
        /// <summary>
        /// Overrides resolve their OID references through the schema and must call this base
        /// version so IsConstructionCompleted becomes true.
        /// </summary>
        protected internal virtual void FinalConstruct(ILdapSchema schema)
        {
            constructionComplete = true;
        }
        #endregion
        #region Clone()
        /// <summary>
        /// Each subclass returns an unresolved copy of itself, built through its copy constructor.
        /// </summary>
        protected internal abstract LdapSchemaItem Clone();
        #endregion
        #region Merge()
        /// <summary>
        /// Merges this item with another definition of the same item, from another schema. Only the
        /// kinds of items that a composite schema merges override it.
        /// </summary>
        protected internal virtual LdapSchemaItem Merge(LdapSchemaItem item)
        {
            // The base refuses to merge; calling it on a kind that does not override it throws.
            throw new NotSupportedException();
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LdapSchemaItem"/> class.
        /// Use this constructor to create an independent instance of <see cref="LdapSchemaItem"/>
        /// </summary>
        /// <param name="oid">The object identifier.</param>
        /// <param name="description">The description.</param>
        /// <param name="names">The names.</param>
        /// <param name="obsolete">If set to <c>true</c> the schema item is obsolete.</param>
        /// <param name="extensions">The extensions.</param>
        protected LdapSchemaItem(String oid, String description, String[] names,
            Boolean obsolete, LdapSchemaExtension[] extensions)
        {
            // Only the OID is required; a null or empty OID throws, while the other arguments may
            // be null.
            ExceptionHelper.ThrowIfNullOrEmpty(oid, "oid");
            this.oid = oid;
            this.description = description;
            this.names = names;
            this.obsolete = obsolete;
            this.extensions = extensions;
        }

        /// <summary>
        /// Copy constructor: the names array is duplicated and each extension is rebuilt with
        /// LdapSchemaExtension's copy constructor, so changing the copy's arrays leaves the source
        /// untouched.
        /// </summary>
        protected LdapSchemaItem(LdapSchemaItem schemaItem)
        {
            if (schemaItem == null)
                throw new ArgumentNullException("schemaItem");

            oid = schemaItem.oid;
            description = schemaItem.description;
            if (schemaItem.names != null)
            {
                names = new String[schemaItem.names.Length];
                schemaItem.names.CopyTo(names, 0);
            }
            obsolete = schemaItem.obsolete;
            if (schemaItem.extensions != null)
            {
                extensions = new LdapSchemaExtension[schemaItem.extensions.Length];
                for (Int32 i = 0; i < extensions.Length; i++)
                    extensions[i] = new LdapSchemaExtension(schemaItem.extensions[i]);
            }
        }

        /// <summary>
        /// Combines two definitions of one item: the description is item1's if it is non-empty,
        /// otherwise item2's; names and extensions are unioned; the item counts as obsolete if
        /// either side is.
        /// </summary>
        protected LdapSchemaItem(LdapSchemaItem item1, LdapSchemaItem item2)
        {
            if (item1 == null)
                throw new ArgumentNullException("item1");
            if (item2 == null)
                throw new ArgumentNullException("item2");

            // OIDs are compared ordinally here, so they must match exactly, case included, before
            // a merge is allowed.
            if (!StringComparer.Ordinal.Equals(item1.oid, item2.oid))
                throw new ArgumentException(String.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    Daldalio.Adaxes.Adsi.Resources.ServerInfoStrings.ErrorCantMergeItemsWithDifferentOids,
                    item1.oid, item2.oid));

            oid = item1.oid;
            if (!String.IsNullOrEmpty(item1.description))
                description = item1.description;
            else if (!String.IsNullOrEmpty(item2.description))
                description = item2.description;
            names = Merge(item1.names, item2.names, StringComparer.OrdinalIgnoreCase);
            obsolete = item1.obsolete || item2.obsolete;
            extensions = Merge(item1.extensions, item2.extensions);
        }

        /// <remarks>
        /// Initializes a new instance of the <see cref="LdapSchemaItem"/> class
        /// using data from ADS schema item.
        /// </remarks>
        /// <param name="item">The item.</param>
        internal LdapSchemaItem(SchemaParserItem item)
        {
            // Parser data is stored as given; the names array is kept, not copied.
            this.oid = item.Oid;
            this.description = item.Description;
            this.names = item.Names;
            this.obsolete = item.IsObsolete;
            ReadOnlyCollection<LdapSchemaExtension> extensions = item.Extensions;
            // With no parsed extensions the field stays null rather than holding an empty array.
            if (extensions.Count > 0)
            {
                this.extensions = new LdapSchemaExtension[extensions.Count];
                for (Int32 i = 0; i < extensions.Count; i++)
                    this.extensions[i] = new LdapSchemaExtension(extensions[i]);
            }
        }
        #endregion
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the object identifier.
        /// </summary>
        public String ObjectIdentifier
        {
            get { return oid; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public String Description
        {
            get { return description; }
            protected set { description = value; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>First element of <see cref="Names"/> if any. Otherwise <c>null</c>.</value>
        public String Name
        {
            get
            {
                if (names == null || names.Length == 0)
                    return null;
                return names[0];
            }
        }

        /// <summary>
        /// Gets the names.
        /// </summary>
        public ReadOnlyCollection<String> Names
        {
            // A new read-only wrapper over the stored array is built on each call; callers cannot
            // modify the item through it.
            get { return new ReadOnlyCollection<String>(names ?? Array.Empty<String>()); }
        }

        /// <summary>
        /// Gets a value indicating whether the schema item is obsolete.
        /// </summary>
        public Boolean Obsolete
        {
            get { return obsolete; }
        }

        /// <summary>
        /// Gets the extensions.
        /// </summary>
        public ReadOnlyCollection<LdapSchemaExtension> Extensions
        {
            get { return new ReadOnlyCollection<LdapSchemaExtension>(extensions ?? Array.Empty<LdapSchemaExtension>()); }
        }

        /// <summary>
        /// False until FinalConstruct has run; until then, subclass reference fields still hold OID
        /// strings.
        /// </summary>
        public Boolean IsConstructionCompleted
        {
            get { return constructionComplete; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns the first extension whose name matches case-insensitively, or null when none
        /// does; a null or empty name throws.
        /// </summary>
        public LdapSchemaExtension FindExtension(String extensionName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(extensionName, "extensionName");

            if(extensions != null)
            foreach (LdapSchemaExtension extension in extensions)
                if (String.Equals(extensionName, extension.Name, StringComparison.OrdinalIgnoreCase))
                    return extension;
            return null;
        }

        /// <summary>
        /// Concatenates each extension's own text with nothing in between; yields an empty string
        /// when there are none.
        /// </summary>
        protected String ExtensionsToString()
        {
            if (extensions == null || extensions.Length == 0)
                return String.Empty;
            String[] extensionStrings = new String[extensions.Length];
            for (Int32 i = 0; i < extensions.Length; i++)
                extensionStrings[i] = extensions[i].ToString();
            return String.Concat(extensionStrings);
        }

        /// <summary>
        /// Reduces items to their OIDs; an empty collection gives null rather than an empty array,
        /// matching the null-for-none convention of the fields.
        /// </summary>
        internal static string[] ToStringArray<T>(ICollection<T> items) where T : LdapSchemaItem
        {
            if (items == null)
                throw new ArgumentNullException("items");
            String[] oidArray = null;
            if (items.Count > 0)
            {
                oidArray = new String[items.Count];
                var index = 0;
                foreach (var schemaItem in items)
                {
                    oidArray[index] = schemaItem.ObjectIdentifier;
                    index++;
                }
            }
            return oidArray;
        }

        /// <summary>
        /// A null array becomes an empty collection, so callers never see null.
        /// </summary>
        internal static ReadOnlyCollection<T> ToReadOnlyCollection<T>(T[] items) where T : LdapSchemaItem
        {
            if (items == null)
                return new ReadOnlyCollection<T>(Array.Empty<T>());
            return new ReadOnlyCollection<T>(items);
        }

        /// <summary>
        /// Filters the collection with the predicate and returns the matches in a T2 array typed as
        /// T1[]; storing a T1 that is not a T2 into the result would throw
        /// ArrayTypeMismatchException. No matches gives an empty array.
        /// </summary>
        internal static T1[] Find<T1, T2>(ICollection<T2> collection, Predicate<T1> match)
            where T1 : LdapSchemaItem
            where T2 : T1
        {
            if (collection == null)
                throw new ArgumentNullException("collection");
            if (match == null)
                throw new ArgumentNullException("match");
            var l = new List<T2>(collection.Count);
            foreach (T2 item in collection)
                if (match(item))
                    l.Add(item);

            T2[] results = new T2[l.Count];
            l.CopyTo(results, 0);
            return results;
        }
        #endregion

        #region Merging
        /// <summary>
        /// Union under the given comparer. For example, {"cn","commonName"} and {"CN"} with a
        /// case-insensitive comparer give two entries, because the dictionary keeps the key
        /// spelling seen first. Both inputs null or empty give null.
        /// </summary>
        internal static String[] Merge(String[] items1, String[] items2, StringComparer comparer)
        {
            Dictionary<String, String> merge = new Dictionary<String, String>(comparer);
            if (items1 != null)
                foreach (var x in items1)
                    merge[x] = x;
            if (items2 != null)
                foreach (var x in items2)
                    merge[x] = x;

            if (merge.Count == 0)
                return null;

            String[] result = new String[merge.Count];
            merge.Keys.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Same union for object arrays whose elements are taken as strings; the result is a
        /// String[] typed as Object[], the shape used by fields that hold OIDs before resolution.
        /// </summary>
        internal static Object[] Merge(Object[] items1, Object[] items2, StringComparer comparer)
        {
            Dictionary<String, String> merge =
              new Dictionary<String, String>(comparer);
            if (items1 != null)
                foreach (Object obj in items1)
                {
                    String str = obj as String;
                    merge[str] = str;
                }
            if (items2 != null)
                foreach (Object obj in items2)
                {
                    String str = obj as String;
                    merge[str] = str;
                }

            if (merge.Count == 0)
                return null;

            String[] result = new String[merge.Count];
            merge.Keys.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Extensions are keyed case-insensitively by name; a later duplicate within e1 replaces an
        /// earlier one. An e2 extension whose name is already present is combined through the
        /// two-argument LdapSchemaExtension constructor, with the e2 entry passed first and the
        /// existing entry second.
        /// </summary>
        internal static LdapSchemaExtension[] Merge(
            LdapSchemaExtension[] e1,
            LdapSchemaExtension[] e2)
        {
            Dictionary<String, LdapSchemaExtension> merge =
              new Dictionary<String, LdapSchemaExtension>(StringComparer.OrdinalIgnoreCase);
            if (e1 != null)
                foreach (var x in e1)
                    merge[x.Name] = x;
            if (e2 != null)
                foreach (var x in e2)
                {
                    LdapSchemaExtension item;
                    if (merge.TryGetValue(x.Name, out item))
                        item = new LdapSchemaExtension(x, item);
                    else
                        item = x;
                    merge[item.Name] = item;
                }

            if (merge.Count == 0)
                return null;

            LdapSchemaExtension[] result = new LdapSchemaExtension[merge.Count];
            merge.Values.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Unlike Merge, this keeps duplicates and order: {"a"} and {"a","b"} give {"a","a","b"}.
        /// It returns null when both sides are null or empty.
        /// </summary>
        protected static String[] Join(String[] x, String[] y)
        {
            var totalSize = 0;
            if (x != null)
                totalSize += x.Length;
            if (y != null)
                totalSize += y.Length;
            if (totalSize == 0)
                return null;

            var joined = new String[totalSize];
            var index = 0;
            if (x != null)
            {
                x.CopyTo(joined, index);
                index += x.Length;
            }
            if (y != null)
                y.CopyTo(joined, index);

            return joined;
        }
        #endregion

        #region Printing
        #region ToString()
        /// <summary>
        /// Produces a keyword and quoted value with a trailing space, e.g. "DESC 'x' ", or nothing
        /// when the value is null.
        /// </summary>
        protected static String ToString(String name, String value)
        {
            if (value == null)
                return String.Empty;
            return name + " '" + value + "' ";
        }

        /// <summary>
        /// A single value uses the quoted form above; several values give e.g. "NAME ( 'cn'
        /// 'commonName' )", which has no trailing space.
        /// </summary>
        protected static String ToString(String name, IList<String> values)
        {
            if (values == null || values.Count == 0)
                return String.Empty;
            if (values.Count == 1)
                return ToString(name, values[0]);
            var str = new StringBuilder(128);
            str.Append(name);
            str.Append(" (");
            for (Int32 i = 0; i < values.Count; i++)
            {
                str.Append(" '");
                str.Append(values[i]);
                str.Append("'");
            }
            str.Append(" )");
            return str.ToString();
        }

        public override string ToString()
        {
            return oid + " "
                + ToString("NAME", names)
                + ToString("DESC", description)
                + (Obsolete ? "OBSOLETE" : null) + " ";
        }
        #endregion
        #endregion

        #region Overrides
        #region Equals(object obj)
        /// <summary>
        /// Only the OIDs are compared, case-insensitively, so two definitions of one item that
        /// differ in names or description are still equal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            LdapSchemaItem schemaItem = obj as LdapSchemaItem;
            if (schemaItem == null)
                return false;

            return oid.Equals(schemaItem.oid, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
        #region GetHashCode()
        public override int GetHashCode()
        {
            return -825516252 ^ oid.GetHashCode();
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Structure rule that refers to one name form and to superior structure rules; both fields
    /// change from OID strings to resolved items during FinalConstruct.
    /// </summary>
    [Serializable]
    public class LdapStructureRule : LdapSchemaItem
    {
        /// <summary>
        /// Its declared type is object because the value is first an OID string and then an
        /// LdapNameForm.
        /// </summary>
        private Object nameForm;        // LdapNameForm or Object Identifier before schema is initialized
        private Object[] superiors;     // LdapStructureRule[] or Object Identifiers[] before schema is initialized

        #region Construction and Cloning
        /// <summary>
        /// The parser supplies the name form and superiors as OID strings; they stay unresolved
        /// until FinalConstruct.
        /// </summary>
        internal LdapStructureRule(SchemaParserItem item)
            : base(item)
        {
            this.nameForm = item.NameForm;
            this.superiors = item.Superiors;
        }

        /// <summary>
        /// Reads the source's typed properties, so the source must already be finalized; the copy
        /// holds OIDs again and needs its own FinalConstruct.
        /// </summary>
        internal LdapStructureRule(LdapStructureRule other)
            : base(other)
        {
            this.nameForm = other.NameForm.ObjectIdentifier;
            this.superiors = ToStringArray(other.Superiors);
        }
        #endregion

        public LdapNameForm NameForm
        {
            // Valid only after FinalConstruct; before it the field holds a string and this cast
            // throws InvalidCastException.
            get { return (LdapNameForm)nameForm; }
        }

        public ReadOnlyCollection<LdapStructureRule> Superiors
        {
            // A null superiors array yields an empty collection.
            get { return ToReadOnlyCollection((LdapStructureRule[])superiors); }
        }

        #region LdapSchemaItem overrides
        #region FinalConstruct()
        protected internal override void FinalConstruct(ILdapSchema schema)
        {
            if (schema == null)
                throw new ArgumentNullException("schema");

            base.FinalConstruct(schema);
            // Casts the stored value to an OID string, so FinalConstruct can run only once per
            // instance; a second call would find an LdapNameForm there and the cast would fail.
            nameForm = schema.GetNameForm((String)nameForm);
            this.superiors = ToArray(this.superiors, schema);
        }
        #endregion
        #region Clone()
        protected internal override LdapSchemaItem Clone()
        {
            return new LdapStructureRule(this);
        }
        #endregion
        #region ToArray(Object[] items, ILdapSchema schema)
        /// <summary>
        /// Looks up each OID through the schema, keeping positions; a null input stays null.
        /// </summary>
        internal static LdapStructureRule[] ToArray(Object[] items, ILdapSchema schema)
        {
            LdapStructureRule[] result = null;
            if (items != null)
            {
                result = new LdapStructureRule[items.Length];
                for (Int32 i = 0; i < items.Length; i++)
                    result[i] = schema.GetStructureRule((String)items[i]);
            }
            return result;
        }
        #endregion
        #endregion
    }
    #endregion
    #endregion
}
