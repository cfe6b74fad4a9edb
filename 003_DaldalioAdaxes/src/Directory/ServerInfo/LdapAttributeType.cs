using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// A class to represent LDAP attribute type (<i>attributeTypes</i> object class)
	/// as defined in <a href="http://ietf.org/rfc/rfc4512.txt">RFC 4512</a>.</summary>
	/// <remarks>This class serves for representing server information and does not depend
	/// on the Directory Services component used in the server.</remarks>
	[Serializable]
	public class LdapAttributeType : LdapSchemaItem
	{
		#region Fields

		private bool singular;
		private bool collective;
		private bool readOnly;
		private AttributeTypeUsage usage;
		private bool suggestedLengthExist;
		private int suggestedLength;
		/// <summary>
		/// Before FinalConstruct these hold OID or name strings; afterwards they hold resolved
		/// schema objects. The typed getters cast, so reading them before resolution throws
		/// InvalidCastException.
		/// </summary>
		private object superior, equality, ordering, substring, syntax;

		#endregion Fields

		#region Construction

		internal LdapAttributeType(SchemaParserItem item)
			: base(item)
		{
			singular = item.IsSingle;
			collective = item.IsCollective;
			// The flag is stored inverted: a read-only attribute is one the user may not modify.
			readOnly = !item.IsUserModifiable;
			usage = item.Usage;
			superior = item.Superior;
			equality = item.Equality;
			ordering = item.Ordering;
			substring = item.Substring;
			// Suggested length is not read from the parsed item here, so it remains undefined for
			// parsed types.
			syntax = item.Syntax;
		}

		/// <summary>Initializes a new instance by copying data from an existing instance.</summary>
		/// <exception cref="ArgumentNullException"><i>other</i> is null.</exception>
		protected LdapAttributeType(LdapAttributeType other)
			: base(other)
		{
			InitFrom(other);
		}

		/// <summary>Initializes a new instance by combining data from two existing instances.
		/// <para>The common schema item data is merged by the base class; the data specific
		/// to attribute types is copied from <i>at1</i>.</para></summary>
		/// <exception cref="ArgumentNullException"><i>at1</i> is null.
		/// <para>-or-</para>
		/// <i>at2</i> is null.</exception>
		/// <exception cref="ArgumentException">The two attribute types cannot be combined.</exception>
		protected LdapAttributeType(LdapAttributeType at1, LdapAttributeType at2)
			: base(at1, at2)
		{
			// The data specific to attribute types comes only from at1; at2 contributes only the
			// common data merged by the base class.
			InitFrom(at1);
		}

		#endregion Construction

		#region Properties

		/// <summary>Gets a value indicating whether the attribute is single-valued.</summary>
		public bool IsSingleValued
		{
			get { return singular; }
		}

		/// <summary>Gets a value indicating whether the attribute is multi-valued.</summary>
		public bool IsMultiValued
		{
			get { return !singular; }
		}

		/// <summary>Gets a value indicating whether the attribute is collective.</summary>
		public bool IsCollective
		{
			get { return collective; }
		}

		/// <summary>Gets a value indicating whether the attribute is read-only
		/// i.e. not modifiable by the user.</summary>
		public bool IsReadOnly
		{
			get { return readOnly; }
		}

		/// <summary>Gets the attribute's usage.</summary>
		public AttributeTypeUsage Usage
		{
			get { return usage; }
		}

		/// <summary>Gets the attribute's suggested length, or null if it is not defined.</summary>
		public int? SuggestedLength
		{
			get
			{
				if (suggestedLengthExist)
				{
					return suggestedLength;
				}
				return null;
			}
		}

		/// <summary>Gets the attribute's superior type, or null if it is not defined.</summary>
		public LdapAttributeType Superior
		{
			// Valid only after FinalConstruct; before that the field holds a string and this cast
			// throws.
			get { return (LdapAttributeType)superior; }
		}

		/// <summary>Gets the attribute's equality matching rule, or null if it is not defined.</summary>
		public LdapMatchingRule EqualityRule
		{
			get { return (LdapMatchingRule)equality; }
		}

		/// <summary>Gets the attribute's ordering matching rule, or null if it is not defined.</summary>
		public LdapMatchingRule OrderingRule
		{
			get { return (LdapMatchingRule)ordering; }
		}

		/// <summary>Gets the attribute's substring matching rule, or null if it is not defined.</summary>
		public LdapMatchingRule SubstringRule
		{
			get { return (LdapMatchingRule)substring; }
		}

		/// <summary>Gets the syntax of the attribute, or null if it is not defined.</summary>
		public LdapAttributeSyntax Syntax
		{
			get { return (LdapAttributeSyntax)syntax; }
		}

		#endregion Properties

		#region Methods

		private static string ToString(AttributeTypeUsage usage)
		{
			string keyword;
			switch (usage)
			{
				case AttributeTypeUsage.UserApplication:
					keyword = "userApplications";
					break;
				case AttributeTypeUsage.DirectoryOperation:
					keyword = "directoryOperation";
					break;
				case AttributeTypeUsage.DistributedOperation:
					keyword = "distributedOperation";
					break;
				case AttributeTypeUsage.DsaOperation:
					keyword = "dSAOperation";
					break;
				default:
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
						Strings.ErrorInvalidEnumValueTemplate, (int)usage, typeof(AttributeTypeUsage).Name));
			}
			// The trailing space separates this keyword from the extensions that follow.
			return "USAGE " + keyword + " ";
		}

		/// <summary>Returns a string representation of this instance in the form it appears
		/// in the LDAP server.</summary>
		public override string ToString()
		{
			// Keyword order follows the attribute type description grammar; each optional part is
			// left out when absent, because concatenating null adds nothing.
			return "attributeTypes ( " + base.ToString()
				+ (Superior != null ? LdapSchemaItem.ToString("SUP", Superior.ObjectIdentifier) : null)
				+ (EqualityRule != null ? LdapSchemaItem.ToString("EQUALITY", EqualityRule.ObjectIdentifier) : null)
				+ (OrderingRule != null ? LdapSchemaItem.ToString("ORDERING", OrderingRule.ObjectIdentifier) : null)
				+ (SubstringRule != null ? LdapSchemaItem.ToString("SUBSTR", SubstringRule.ObjectIdentifier) : null)
				+ (Syntax != null ? LdapSchemaItem.ToString("SYNTAX", Syntax.ObjectIdentifier) : null)
				+ (IsSingleValued ? "SINGLE-VALUE " : null)
				+ (IsCollective ? "COLLECTIVE " : null)
				+ (IsReadOnly ? "NO-USER-MODIFICATION " : null)
				+ ToString(Usage)
				+ ExtensionsToString()
				+ ")";
		}

		/// <summary>Performs an additional final initialization using the specified schema,
		/// and returns a new instance of the class wich should replace the current instance.</summary>
		/// <remarks>This method resolves links from the current attribute type to the other
		/// attribute types contained in the schema in such a way that replacing these links
		/// by links to the found attribute types makes the current attribute type yet
		/// closer to a canonical runtime instance.
		/// <para>A new instance is created when the current instance has been created
		/// from a derived type which does not make all of its properties writable.
		/// Normally, you should not call this method. </para></remarks>
		/// <exception cref="ArgumentNullException"><i>schema</i> is null.</exception>
		protected internal override void FinalConstruct(ILdapSchema schema)
		{
			if (schema == null)
			{
				throw new ArgumentNullException("schema");
			}

			base.FinalConstruct(schema);

			if (superior != null)
			{
				// Each reference that is set is replaced by the object the schema resolves for
				// that string. This runs only once, since on a second call the field already holds
				// an object and the string cast throws.
				superior = schema.GetAttributeType((string)superior);
			}
			if (equality != null)
			{
				equality = schema.GetMatchingRule((string)equality);
			}
			if (ordering != null)
			{
				ordering = schema.GetMatchingRule((string)ordering);
			}
			if (substring != null)
			{
				substring = schema.GetMatchingRule((string)substring);
			}
			// The syntax is resolved through the shared cache, not the schema; an unknown OID is
			// added as human-readable with no description. A missing syntax is left null.
			if (syntax != null)
			{
				syntax = LdapAttributeSyntax.Acquire((string)syntax, null, true, null);
			}
		}

		/// <summary>Returns a copy of this instance.</summary>
		/// <seealso cref="Clone"/>
		protected internal override LdapSchemaItem Clone()
		{
			return new LdapAttributeType(this);
		}

		internal static LdapAttributeType[] ToArray(object[] items, ILdapSchema schema)
		{
			LdapAttributeType[] result = null;
			if (items != null)
			{
				result = new LdapAttributeType[items.Length];
				for (int i = 0; i < items.Length; i++)
				{
					// Each item must be a string name or OID; schema must not be null when items
					// is not null.
					result[i] = schema.GetAttributeType((string)items[i]);
				}
			}
			return result;
		}

		#endregion Methods

		#region Auxiliary

		private void InitFrom(LdapAttributeType other)
		{
			if (other == null)
			{
				throw new ArgumentNullException("other");
			}

			singular = other.singular;
			collective = other.collective;
			readOnly = other.readOnly;
			usage = other.usage;
			suggestedLengthExist = other.suggestedLengthExist;
			suggestedLength = other.suggestedLength;

			// Resolved references are stored back as OIDs so the copy can be resolved again by
			// FinalConstruct.
			LdapAttributeType at = other.Superior;
			if (at != null)
			{
				superior = at.ObjectIdentifier;
			}
			LdapMatchingRule mr = other.EqualityRule;
			if (mr != null)
			{
				equality = mr.ObjectIdentifier;
			}
			mr = other.OrderingRule;
			if (mr != null)
			{
				ordering = mr.ObjectIdentifier;
			}
			mr = other.SubstringRule;
			if (mr != null)
			{
				substring = mr.ObjectIdentifier;
			}

			// Keep only the object identifier of the syntax
			if (other.Syntax != null)
			{
				syntax = other.Syntax.ObjectIdentifier;
			}
		}

		#endregion Auxiliary
	}
}
