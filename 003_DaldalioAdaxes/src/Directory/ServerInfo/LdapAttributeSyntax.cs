using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Globalization;
using System.ComponentModel;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// A class to represent LDAP attribute syntax (<i>ldapSyntaxes</i> object class)
	/// as defined in <a href="http://ietf.org/rfc/rfc4512.txt">RFC 4512</a>.
	/// <para>
	/// Additional well-known syntaxes are defined in:
	/// <a href="http://ietf.org/rfc/rfc2252.txt">RFC 2252</a>,
    /// <a href="http://ietf.org/rfc/rfc2307.txt">RFC 2307</a>,
    /// <a href="http://ietf.org/rfc/rfc2927.txt">RFC 2927</a>,
    /// <a href="http://ietf.org/rfc/rfc4517.txt">RFC 4517</a>,
    /// <a href="http://ietf.org/rfc/rfc4523.txt">RFC 4523</a>,
    /// NTDS and other sources.</para></summary>
	/// <remarks>This class serves for representing server information and does not depend
	/// on the Directory Services component used in the server.</remarks>
	[Serializable]
	public class LdapAttributeSyntax : LdapSchemaItem, ISerializable,
		INormalizer<object>, INormalizer<string>, INormalizer<byte[]>,
		IValidator<object>, IValidator<string>, IValidator<byte[]>,
		IComparer, IComparer<string>, IComparer<byte[]>, IEqualityComparer<string>
	{
		#region Fields

		private bool humanReadable;
		private string origin; // specification or source code of the syntax (not part of schema yet)
		private ILdapSchema outerContext;

		private const string OidName = "oid";
		private const string DescriptionName = "description";
		private const string HumanReadableName = "humanReadable";
		private const string ExtensionsName = "extensions";

		/// <summary>
		/// Table of standard syntaxes used to seed the cache on first lookup. Arguments are OID,
		/// description, origin, human-readable flag, obsolete flag; OIDs must stay unique because
		/// the cache adds each with Add, which throws on a duplicate key.
		/// </summary>
		private static LdapAttributeSyntax[] wellKnown = new LdapAttributeSyntax[]
		{
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.1", "ACI Item", "RFC2252", false, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.2", "Access Point", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.3", "Attribute Type Description", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.4", "Audio", "RFC2252", false, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.5", "Binary", "RFC2252", false, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.6", "Bit String", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.7", "Boolean", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.8", "Certificate", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.9", "Certificate List", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.10", "Certificate Pair", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.11", "Country String", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.12", "Distinguished Name (DN)", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.13", "Data Quality Syntax", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.14", "Delivery Method", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.15", "Directory String", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.16", "DIT Content Rule Description", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.17", "DIT Structure Rule Description", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.18", "DL Submit Permission", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.19", "DSA Quality", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.20", "DSE Type", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.21", "Enhanced Guide", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.22", "Facsimile Telephone Number", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.23", "Fax", "RFC4517", false, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.24", "Generalized Time", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.25", "Guide", "RFC4517", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.26", "IA5 String", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.27", "INTEGER", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.28", "JPEG", "RFC4517", false, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.29", "Master And Shadow Access Points", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.30", "Matching Rule Description", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.31", "Matching Rule Use Description", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.32", "Mail Preference", "RFC2927", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.33", "MHS OR Address", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.34", "Name And Optional UID", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.35", "Name Form Description", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.36", "Numeric String", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.37", "Object Class Description", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.38", "Object Identifier (ObjectIdentifier)", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.39", "Other Mailbox", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.40", "Octet String", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.41", "Postal Address", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.42", "Protocol Information", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.43", "Presentation Address", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.44", "Printable String", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.45", "Subtree Specification", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.46", "Supplier Information", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.47", "Supplier Or Consumer", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.48", "Supplier And Consumer", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.49", "Supported Algorithm", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.50", "Telephone Number", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.51", "Teletex Terminal Identifier", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.52", "Telex Number", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.53", "UTC Time", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.54", "LDAP Syntax Description", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.55", "Modify Rights", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.56", "LDAP Schema Definition", "RFC2927", true, false),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.57", "LDAP Schema Description", "RFC2252", true, true),
			new LdapAttributeSyntax("1.3.6.1.4.1.1466.115.121.1.58", "Substring Assertion", "RFC4517", true, false),
			new LdapAttributeSyntax("1.3.6.1.1.1.0.0", "NIS netgroup triple", "RFC2307", true, false),
			new LdapAttributeSyntax("1.3.6.1.1.1.0.1", "Boot parameter", "RFC2307", true, false),
			new LdapAttributeSyntax("1.2.840.113556.1.4.903", "DN with binary (a.k.a. DN with octet string)", "NTDS", true, false),
			new LdapAttributeSyntax("1.2.840.113556.1.4.904", "DN with Unicode string", "NTDS", true, false),
			new LdapAttributeSyntax("1.2.840.113556.1.4.905", "Case-ignore string (teletex)", "NTDS", true, false),
			new LdapAttributeSyntax("1.2.840.113556.1.4.906", "Large integer (a.k.a. INTEGER8)", "NTDS", true, false),
			new LdapAttributeSyntax("1.2.840.113556.1.4.907", "Windows NT security descriptor", "NTDS", false, false),
			new LdapAttributeSyntax("1.2.840.113556.1.4.1362", "Case-sensitive string (a.k.a. case-exact string)", "NTDS", true, false),
			new LdapAttributeSyntax("1.2.840.113556.1.4.1221", "OR name", "NTDS", true, false),
			new LdapAttributeSyntax("1.3.6.1.1.15.1", "X.509 Certificate Exact Assertion", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.1.15.2", "X.509 Certificate Assertion", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.1.15.3", "X.509 Certificate Pair Exact Assertion", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.1.15.4", "X.509 Certificate Pair Assertion", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.1.15.5", "X.509 Certificate List Exact Assertion", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.1.15.6", "X.509 Certificate List Assertion", "RFC4523", false, false),
			new LdapAttributeSyntax("1.3.6.1.1.15.7", "X.509 Algorithm Identifier", "RFC4523", false, false)
		};

		/// <summary>
		/// Keyed case-insensitively by OID, so lookups ignore the case of any letters in an OID.
		/// Shared by all threads; writes happen under a lock on this dictionary.
		/// </summary>
		private static Dictionary<string, LdapAttributeSyntax> cache =
			new Dictionary<string, LdapAttributeSyntax>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Throws on invalid bytes instead of substituting replacement characters, so a failed
		/// decode can be detected and reported in hex.
		/// </summary>
		private static UTF8Encoding decoder = new UTF8Encoding(false, true);

		#endregion Fields

		#region Construction

		/// <summary>
		/// Creates a syntax read from a server schema; such instances have no origin and are never
		/// obsolete.
		/// </summary>
		internal LdapAttributeSyntax(string oid, string description,
			bool humanReadable, LdapSchemaExtension[] extensions)
			: base(oid, description, null, false, extensions)
		{
			this.humanReadable = humanReadable;
		}

		/// <summary>
		/// Creates a well-known syntax with a recorded origin; it carries no extensions.
		/// </summary>
		internal LdapAttributeSyntax(string oid, string description,
			string origin, bool humanReadable, bool obsolete)
			: base(oid, description, null, obsolete, null)
		{
			this.humanReadable = humanReadable;
			this.origin = origin;
		}

		/// <summary>Constructs a new instance by copying data from an existing instance.</summary>
		/// <exception cref="ArgumentNullException"><i>syntax</i> is null.</exception>
		protected LdapAttributeSyntax(LdapAttributeSyntax syntax)
			: base(syntax)
		{
			if (syntax == null)
			{
				throw new ArgumentNullException("syntax");
			}

			this.humanReadable = syntax.humanReadable;
		}

		/// <summary>Populates a <b>SerializationInfo</b> with the data needed to serialize the target object.</summary>
		/// <param name="info">The <b>SerializationInfo</b> to populate with data.</param>
		/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
		/// <exception cref="ArgumentNullException">The <i>info</i> parameter is null.</exception>
		/// <filterpriority>1</filterpriority>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Serializes through the helper so deserialization yields the cached shared instance
			// via Acquire rather than a new copy; origin and context are not written and so are
			// lost.
			info.SetType(typeof(SerializationHelper));

			info.AddValue(OidName, ObjectIdentifier);
			info.AddValue(DescriptionName, Description);
			info.AddValue(HumanReadableName, IsHumanReadable);

			// An empty extension list is written as null rather than a zero-length array.
			LdapSchemaExtension[] items = null;
			ReadOnlyCollection<LdapSchemaExtension> extns = Extensions;
			if (extns.Count > 0)
			{
				items = new LdapSchemaExtension[extns.Count];
				extns.CopyTo(items, 0);
			}
			info.AddValue(ExtensionsName, items);
		}

		#endregion Construction

		#region Properties

		/// <summary>Gets a value indicated whether the value is a human readable string.
		/// <para>The value of the property can be used as an indicator of whether it has
		/// LDAPString syntax, which means that the value is a non-empty sequence of <i>UCS</i>
		/// characters encoded using <i>UTF-8</i>.</para></summary>
		public bool IsHumanReadable
		{
			get { return humanReadable; }
		}

		/// <summary>Gets a string indicating from what specification or source code the syntax was taken.</summary>
		public string Origin
		{
			get
			{
				// Only well-known syntaxes set an origin; others report an empty string rather
				// than null.
				if (origin == null)
				{
					return string.Empty;
				}
				return origin;
			}
		}

		/// <summary>Gets the schema the syntax belongs to.</summary>
		public ILdapSchema Context
		{
			get
			{
				return outerContext;
			}
			protected internal set
			{
				outerContext = value;
			}
		}

		/// <summary>Gets a UTF-8 encoding that throws on invalid bytes.</summary>
		protected static UTF8Encoding CheckedUtf8Decoder
		{
			get { return decoder; }
		}

		#endregion Properties

		#region Methods

		/// <summary>Validates the specified value.</summary>
		/// <returns>True if the specified value is valid; otherwise, false.</returns>
		public virtual bool ValidateObject(byte[] value)
		{
			// value can be any binary blob
			return true;
		}

		/// <summary>Validates the specified value.</summary>
		/// <returns>True if the specified value is valid; otherwise, false.</returns>
		public virtual bool ValidateObject(string value)
		{
			// value can be any UCS string encoded using UTF-8
			return true;
		}

		/// <summary>Validates the specified value.</summary>
		/// <returns>True if the specified value is valid; otherwise, false.</returns>
		/// <remarks>The wrong type of the <i>value</i> causes an exception to be thrown.</remarks>
		/// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
		/// <exception cref="ArgumentException">{type} is not a valid type for validation.</exception>
		public virtual bool ValidateObject(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			string UCSValue = value as string;
			if (UCSValue != null)
			{
				return ValidateObject(UCSValue);
			}

			byte[] blobValue = value as byte[];
			if (blobValue != null)
			{
				return ValidateObject(blobValue);
			}

			// Any type other than string or byte[] is rejected, even if it could be converted.
			throw GetWrongArgumentTypeException(value);
		}

		/// <summary>Normalizes the specified value.</summary>
		/// <remarks>This implementation returns the specified value unchanged.</remarks>
		public virtual byte[] NormalizeObject(byte[] value)
		{
			return value;
		}

		/// <summary>Normalizes the specified value.</summary>
		/// <remarks>This implementation returns the specified value unchanged.</remarks>
		public virtual string NormalizeObject(string value)
		{
			return value;
		}

		/// <summary>Normalizes the specified value.</summary>
		/// <remarks>The wrong type of the <i>value</i> causes an exception to be thrown.</remarks>
		/// <exception cref="ArgumentNullException"><i>value</i> is null.</exception>
		/// <exception cref="ArgumentException">{type} is not a valid type for normalization.</exception>
		public virtual object NormalizeObject(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			string UCSValue = value as string;
			if (UCSValue != null)
			{
				return NormalizeObject(UCSValue);
			}

			byte[] blobValue = value as byte[];
			if (blobValue != null)
			{
				return NormalizeObject(blobValue);
			}

			// Any type other than string or byte[] is rejected, even if it could be converted.
			throw GetWrongArgumentTypeException(value);
		}

		/// <summary>Implements the <see cref="IComparer.Compare"/> method for comparing normalized values.
		/// <para>This implementation uses the appropriate <b>Compare</b> method of this
		/// <see cref="LdapAttributeSyntax"/> instance.</para></summary>
		/// <returns>A signed integer that indicates the relationship of the two instances
		/// being compared as follows:
		/// <list type="table">
		/// <listheader><term>Value</term>
		/// <description>Condition</description></listheader>
		///	<item>
		/// <term>Less than zero</term>
		/// <description><i>x</i> is less than <i>y</i>.</description></item>
		///	<item>
		/// <term>Zero</term>
		/// <description><i>x</i> has the same position in the sort order as <i>y</i>.</description></item>
		///	<item>
		/// <term>Greater than zero</term>
		/// <description><i>x</i> is greater than <i>y</i>.</description></item>
		/// </list></returns>
		/// <exception cref="ArgumentNullException"><i>x</i> is null.
		/// <para>-or-</para>
		/// <i>y</i> is null.</exception>
		/// <exception cref="ArgumentException">The two arguments are not of the same type.</exception>
		public virtual int Compare(object x, object y)
		{
			int result;
			Type type;
			// The helper returns true when the result is already known (same reference gives 0)
			// and throws on null or mismatched types; false means the typed comparison below must
			// run.
			if (!Compare(x, y, out type, out result))
			{
				// Compare the arguments
				if (type == typeof(string))
				{
					return Compare((string)x, (string)y);
				}
				else if (type == typeof(byte[]))
				{
					return Compare((byte[])x, (byte[])y);
				}
				else
				{
					// Both arguments share a type here, but only string and byte[] have comparers.
					throw GetWrongTypeForCompareException(type);
				}
			}
			return result;
		}

		/// <summary>Compares two normalized string values that have an LDAPString syntax.</summary>
		/// <returns>See the <see cref="IComparer.Compare"/> method.</returns>
		public virtual int Compare(string x, string y)
		{
			// Case-insensitive comparison using ordinal rules.
			return StringComparer.OrdinalIgnoreCase.Compare(x, y);
		}

		/// <summary>Compares two normalized binary blob values.</summary>
		/// <returns>See the <see cref="IComparer.Compare"/> method.</returns>
		/// <para>This implementation uses a byte-to-byte octet-based ordering matching.</para>
		public virtual int Compare(byte[] x, byte[] y)
		{
			return ByteArrayComparer.Default.Compare(x, y);
		}

		/// <summary>Determines whether two strings are equal using the invariant culture.</summary>
		public virtual bool Equals(string x, string y)
		{
			// Two nulls are equal; one null and one non-null are not.
			if (x == null || y == null)
			{
				return x == null && y == null;
			}
			// Equality uses culture-aware invariant rules, while Compare(string, string) ignores
			// case ordinally, so the two can disagree for strings differing only in case.
			return StringComparer.InvariantCulture.Equals(x, y);
		}

		/// <summary>Returns a hash code for the specified string.</summary>
		/// <exception cref="ArgumentNullException"><i>obj</i> is null.</exception>
		public virtual int GetHashCode(string obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			// The hash uses exact, case-sensitive string content and does not follow the
			// invariant-culture rules of Equals.
			return obj.GetHashCode();
		}

		/// <summary>Returns a string representation of this instance in the form it appears
		/// in the LDAP server.</summary>
		public override string ToString()
		{
			return "ldapSyntaxes ( " + base.ToString() + ExtensionsToString() + " )";
		}

		/// <summary>Returns a copy of this instance.</summary>
		protected internal override LdapSchemaItem Clone()
		{
			return new LdapAttributeSyntax(this);
		}

		/// <summary>Returns the cached syntax with the specified object identifier,
		/// or null if there is none.</summary>
		public static LdapAttributeSyntax GetCached(string syntaxOid)
		{
			// Lazy seeding with a double check: the unlocked test skips the seeding on later calls
			// and the second test under the lock stops two threads from both adding the table,
			// which would throw on duplicate keys.
			if (cache.Count == 0)
			{
				lock (cache)
				{
					if (cache.Count == 0)
					{
						foreach (LdapAttributeSyntax known in wellKnown)
						{
							cache.Add(known.ObjectIdentifier, known);
						}
					}
				}
			}

			LdapAttributeSyntax result;
			// The lookup runs under the lock, so it cannot overlap an Add from Acquire. A null OID
			// makes TryGetValue throw.
			lock (cache)
			{
				cache.TryGetValue(syntaxOid, out result);
			}
			return result;
		}

		/// <summary>Returns the cached syntax with the specified object identifier,
		/// creating and caching a new one if it is not cached yet.</summary>
		public static LdapAttributeSyntax Acquire(string oid, string description,
			bool humanReadable, LdapSchemaExtension[] extensions)
		{
			LdapAttributeSyntax result;
			// GetCached takes the same lock again; this works because Monitor locks are re-entrant
			// for the same thread.
			lock (cache)
			{
				// The lookup and the add run under one lock, so concurrent callers with the same
				// OID all receive a single shared instance.
				result = GetCached(oid);
				if (result == null)
				{
					// For an OID already cached, the description, humanReadable and extensions
					// passed in are ignored.
					result = new LdapAttributeSyntax(oid, description, humanReadable, extensions);
					cache.Add(result.ObjectIdentifier, result);
				}
			}
			return result;
		}

		/// <summary>Returns the instance to be used at runtime.</summary>
		protected internal virtual LdapAttributeSyntax Instantiate()
		{
			return this;
		}

		#endregion Methods

		#region Auxiliary

		protected static Exception GetWrongTypeForCompareException(Type type)
		{
			return new ArgumentException(string.Format(CultureInfo.InvariantCulture,
				ServerInfoStrings.ErrorWrongTypeForCompareTemplate, type));
		}

		protected static Exception GetWrongArgumentTypeException(object argument)
		{
			if (argument == null)
			{
				// This throws at once instead of returning the exception for the caller to throw.
				throw new ArgumentNullException("argument");
			}
			return new ArgumentException(string.Format(CultureInfo.InvariantCulture,
				ServerInfoStrings.ErrorWrongArgumentTypeTemplate, argument.GetType()));
		}

		protected static Exception GetExceptionInvalidAttributeSyntax(string value)
		{
			if (value == null)
			{
				value = string.Empty;
			}
			// A null value is reported as an empty string.
			value = FormattedMessageUtils.EnclosePropertyValue(value, false);
			return new FormatException(string.Format(CultureInfo.InvariantCulture,
				ServerInfoStrings.ErrorInvalidAttributeValueTemplate, value));
		}

		protected static Exception GetExceptionInvalidAttributeSyntax(byte[] value)
		{
			if (value == null)
			{
				// A null array is reported with the literal text "null".
				return GetExceptionInvalidAttributeSyntax("null");
			}

			string text;
			try
			{
				text = CheckedUtf8Decoder.GetString(value);
			}
			catch (ArgumentException)
			{
				// Bytes that are not valid UTF-8 are shown as hex, limited to the first 16 bytes
				// to keep the message short.
				text = Transform.ToHexString(value, 0, Math.Min(16, value.Length));
			}
			return GetExceptionInvalidAttributeSyntax(text);
		}

		protected static bool Compare(object first, object second, out Type type, out int result)
		{
			type = null;

			// Null checks come before the reference test, so two nulls throw rather than comparing
			// equal.
			if (first == null)
			{
				throw new ArgumentNullException("first");
			}
			if (second == null)
			{
				throw new ArgumentNullException("second");
			}

			if (object.ReferenceEquals(first, second))
			{
				result = 0;
				return true;
			}

			Type tFirst = first.GetType();
			Type tSecond = second.GetType();
			// Exact runtime types must match, so a subclass and its base type are not comparable.
			if (tFirst != tSecond)
			{
				throw new ArgumentException(ServerInfoStrings.ErrorCantCompareDifferentTypes);
			}

			result = 0;
			type = tFirst;
			return false;
		}

		protected static bool IsAsciiDigit(char c)
		{
			return c >= '0' && c <= '9';
		}

		protected static bool IsAsciiDigit(byte b)
		{
			return b >= (byte)'0' && b <= (byte)'9';
		}

		protected static bool IsAsciiAlpha(char c)
		{
			return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
		}

		protected static bool IsAsciiAlpha(byte b)
		{
			return (b >= (byte)'a' && b <= (byte)'z') || (b >= (byte)'A' && b <= (byte)'Z');
		}

		protected static bool IsLdapPrintable(char c)
		{
			// The PrintableString character set: ASCII letters, digits, space and the symbols ' (
			// ) + , - . / : ? =.
			return IsAsciiDigit(c) || IsAsciiAlpha(c)
				|| c == '\'' || c == '(' || c == ')' || c == '+' || c == ','
				|| c == '-' || c == '.' || c == '/' || c == ':' || c == '?'
				|| c == ' ' || c == '=';
		}

		protected static bool IsLdapPrintable(byte b)
		{
			return IsAsciiDigit(b) || IsAsciiAlpha(b)
				|| b == (byte)'\'' || b == (byte)'(' || b == (byte)')' || b == (byte)'+' || b == (byte)','
				|| b == (byte)'-' || b == (byte)'.' || b == (byte)'/' || b == (byte)':' || b == (byte)'?'
				|| b == (byte)' ' || b == (byte)'=';
		}

		protected static bool IsHexDigit(char c)
		{
			return IsAsciiDigit(c) || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
		}

		#endregion Auxiliary

		#region Serialization helper class

		[Serializable]
		internal class SerializationHelper : ISerializable, IObjectReference
		{
			#region Fields

			protected string oid;
			protected string description;
			protected bool humanReadable;
			protected LdapSchemaExtension[] extensions;

			#endregion Fields

			#region Serialization

			/// <summary>Constructor for deserialization.</summary>
			protected SerializationHelper(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
				{
					throw new ArgumentNullException("info");
				}

				// Field names must match those written by LdapAttributeSyntax.GetObjectData.
				oid = info.GetString(OidName);
				description = info.GetString(DescriptionName);
				humanReadable = info.GetBoolean(HumanReadableName);
				extensions = (LdapSchemaExtension[])info.GetValue(ExtensionsName, typeof(LdapSchemaExtension[]));
			}

			[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
			public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				if (info == null)
				{
					throw new ArgumentNullException("info");
				}

				info.AddValue(OidName, oid);
				info.AddValue(DescriptionName, description);
				info.AddValue(HumanReadableName, humanReadable);
				info.AddValue(ExtensionsName, extensions);
			}

			public virtual object GetRealObject(StreamingContext context)
			{
				// Maps the deserialized data onto the shared cached instance, so an OID already
				// cached keeps its existing data.
				return LdapAttributeSyntax.Acquire(oid, description, humanReadable, extensions);
			}

			#endregion Serialization
		}

		#endregion Serialization helper class
	}
}
