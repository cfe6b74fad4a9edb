using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// The fields of one parsed LDAP schema definition (RFC 4512): an attribute type, object class,
	/// matching rule, matching rule use, content rule, structure rule or name form. Fields a
	/// definition does not give keep their defaults; references to other items are kept as the OIDs
	/// or names written in the definition.
	/// </summary>
	internal class SchemaParserItem
	{
		internal string id;
		internal string[] names;
		internal string description;
		internal bool obsolete;
		internal string superior;
		internal string[] superiors;
		internal string equality;
		internal string ordering;
		internal string substring;
		internal string syntax;
		internal bool single;
		internal bool collective;
		internal bool userModifiable = true;
		internal AttributeTypeUsage usage = AttributeTypeUsage.UserApplication;
		internal ObjectClassKind kind = ObjectClassKind.Structural;
		internal string[] required;
		internal string[] optional;
		internal string[] auxiliary;
		internal string[] precluded;
		internal string[] applies;
		internal string objectClass;
		internal string nameForm;
		private readonly List<LdapSchemaExtension> extensions = new List<LdapSchemaExtension>();

		/// <summary>
		/// The numeric OID (or, for a structure rule, the rule id).
		/// </summary>
		public string Oid => id;

		public string[] Names => names;

		/// <summary>
		/// The first name, or the OID when the definition names none.
		/// </summary>
		public string Name => names != null && names.Length > 0 ? names[0] : id;

		public string Description => description;

		public bool IsObsolete => obsolete;

		public string Superior => superior;

		public string[] Superiors => superiors;

		public string Equality => equality;

		public string Ordering => ordering;

		public string Substring => substring;

		public string Syntax => syntax;

		public bool IsSingle => single;

		public bool IsCollective => collective;

		public bool IsUserModifiable => userModifiable;

		public AttributeTypeUsage Usage => usage;

		public ObjectClassKind Kind => kind;

		public string[] Required => required;

		public string[] Optional => optional;

		public string[] Auxiliary => auxiliary;

		public string[] Precluded => precluded;

		public string[] Applies => applies;

		public string ObjectClass => objectClass;

		public string NameForm => nameForm;

		public ReadOnlyCollection<LdapSchemaExtension> Extensions => extensions.AsReadOnly();

		public void AddExtension(LdapSchemaExtension extension)
		{
			if (extension == null)
			{
				throw new ArgumentNullException("extension");
			}
			extensions.Add(extension);
		}
	}
}
