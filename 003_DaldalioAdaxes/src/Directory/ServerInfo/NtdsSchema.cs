/*
 * Loads and holds a directory server's schema, read over LDAP. It parses attribute types, object
 * classes and content rules from the subschema subentry, joins each attribute type and object
 * class to its schema-partition entry by lDAPDisplayName, and adds a fixed static list of matching
 * rules. GetSchema looks in NtdsSchemaCache by context identifier and reuses the cached copy
 * unless the server's modifyTimeStamp is newer; otherwise FetchSchema builds a new instance and
 * saves it. Building runs in order: Initialize fills the arrays and name/OID maps, then
 * FinalConstruct pairs linked attributes, finishes each item and collects syntaxes. Serialization
 * keeps only the arrays, identity and timestamp, and OnDeserialization rebuilds the maps and
 * syntax tables.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Serialization is custom: GetObjectData and the protected constructor agree on the field
	/// names and on SerializationLayoutVersion, and IDeserializationCallback finishes the object
	/// once the whole graph, including the item arrays, has been deserialized.
	/// </summary>
	[Serializable]
	public class NtdsSchema: INtdsSchema, ILdapSchema, ISerializable, IDeserializationCallback
	{
		/// <summary>
		/// Identifies the naming context the schema was read for, and is the key NtdsSchemaCache
		/// uses for Load, Revoke and Save.
		/// </summary>
		private NtdsContextIdentifier contextId;
		private String distinguishedName;
		private DateTime modifyTimestamp;

		/// <summary>
		/// LDAP syntaxes keyed by OID, filled only by CollectAndConstructSyntaxes from the
		/// attribute types; the first syntax seen for an OID is the one kept.
		/// </summary>
		private IDictionary<String, LdapAttributeSyntax> ldapSyntaxes;
		/// <summary>
		/// Keyed by the syntax itself under NtdsAttributeSyntaxEqualityComparer, with each value
		/// equal to its key, so a probe syntax built from oid, xomSyntax and xomObjectClass finds
		/// the shared instance; the initial capacity of 32 only sizes the table.
		/// </summary>
		private IDictionary<NtdsAttributeSyntax, NtdsAttributeSyntax> ntdsSyntaxes;

		/// <summary>
		/// Arrays hold items in server order for enumeration and Find, while the maps resolve a
		/// case-insensitive OID or name; InitializeMap builds each map exactly once.
		/// </summary>
		private NtdsAttributeType[] attributeTypes;
		private IDictionary<String, NtdsAttributeType> attributeTypesMap;

		private NtdsObjectClass[] objectClasses;
		private IDictionary<String, NtdsObjectClass> objectClassesMap;

		private LdapContentRule[] contentRules;
		private IDictionary<String, LdapContentRule> contentRulesMap;

		/// <summary>
		/// Static and shared by every schema instance; built lazily by InitializeMatchingRules. It
		/// is volatile because the unlocked null check in that method reads it without the lock.
		/// </summary>
		private static volatile LdapMatchingRule[] matchingRules;
		private static IDictionary<String, LdapMatchingRule> matchingRulesMap;


		/// <summary>
		/// Only creates the syntax tables; the arrays and maps stay null until the Initialize
		/// overloads run, so an instance made here is unusable for lookups until FetchSchema or a
		/// subclass fills it.
		/// </summary>
		protected NtdsSchema()
		{
			this.ldapSyntaxes = new Dictionary<string, LdapAttributeSyntax>();
			this.ntdsSyntaxes = new Dictionary<NtdsAttributeSyntax, NtdsAttributeSyntax>(
				32, NtdsAttributeSyntaxEqualityComparer.Instance);
		}


		/// <summary>
		/// Chains to the parameterless constructor so the syntax dictionaries exist before
		/// OnDeserialization fills them; the maps are left null here because InitializeMap refuses
		/// to overwrite an existing map.
		/// </summary>
		protected NtdsSchema(
			SerializationInfo info,
			StreamingContext context
			)
			: this()
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Any stream written with a different layout number is rejected with
			// SerializationException, so a stale cached schema fails loudly instead of loading
			// fields under the wrong names.
			Int32 versionNumber = info.GetInt32("versionNumber");
			if (versionNumber != SerializationLayoutVersion)
			{
				String message = String.Format(
					CultureInfo.CurrentCulture,
					ServerInfoStrings.ErrorUnexpectedSchemaCacheVersionTemplate,
					versionNumber,
					SerializationLayoutVersion);
				throw new SerializationException(message);
			}

			Object value = info.GetValue("name", typeof(NtdsContextIdentifier));
			this.contextId = (NtdsContextIdentifier)value;

			value = info.GetValue("dn", typeof(String));
			this.distinguishedName = (String)value;

			value = info.GetValue("modifyTimeStamp", typeof(DateTime));
			this.modifyTimestamp = (DateTime)value;

			value = info.GetValue("attributeTypes", typeof(NtdsAttributeType[]));
			this.attributeTypes = (NtdsAttributeType[])value;

			value = info.GetValue("objectClasses", typeof(NtdsObjectClass[]));
			this.objectClasses = (NtdsObjectClass[])value;

			value = info.GetValue("ditContentRules", typeof(LdapContentRule[]));
			this.contentRules = (LdapContentRule[])value;
		}


		public DateTime ModifyTimestamp
		{
			get { return this.modifyTimestamp; }
			protected set { this.modifyTimestamp = value; }
		}


		/// <summary>
		/// Copies the dictionary values into a new array on each call, so callers get a snapshot
		/// that later syntax additions do not change; order follows the dictionary's enumeration.
		/// </summary>
		ReadOnlyCollection<LdapAttributeSyntax> ILdapSchema.AttributeSyntaxes
		{
			get
			{
				LdapAttributeSyntax[] collection = new LdapAttributeSyntax[this.ldapSyntaxes.Count];
				this.ldapSyntaxes.Values.CopyTo(collection, 0);
				return new ReadOnlyCollection<LdapAttributeSyntax>(collection);
			}
		}


		ReadOnlyCollection<LdapAttributeType> ILdapSchema.AttributeTypes
		{
			// ReadOnlyCollection wraps the array without copying it, so the typed
			// NtdsAttributeType[] is exposed through the base-type view.
			get { return new ReadOnlyCollection<LdapAttributeType>(this.attributeTypes); }
		}


		ReadOnlyCollection<LdapObjectClass> ILdapSchema.ObjectClasses
		{
			get { return new ReadOnlyCollection<LdapObjectClass>(this.objectClasses); }
		}


		/// <summary>
		/// Matching rules are not read from the server; the built-in static list is created on
		/// first use and shared across instances.
		/// </summary>
		public ReadOnlyCollection<LdapMatchingRule> MatchingRules
		{
			get
			{
				InitializeMatchingRules();
				return new ReadOnlyCollection<LdapMatchingRule>(matchingRules);
			}
		}


		public ReadOnlyCollection<LdapMatchingRuleUse> MatchingRuleUses
		{
			get { throw new NotSupportedException(); }
		}


		/// <summary>
		/// Delegates to LdapSchemaItem.ToReadOnlyCollection; contentRules may legitimately be an
		/// empty array because content rules are optional on the server.
		/// </summary>
		public ReadOnlyCollection<LdapContentRule> ContentRules
		{
			get { return LdapSchemaItem.ToReadOnlyCollection(this.contentRules); }
		}


		public ReadOnlyCollection<LdapStructureRule> StructureRules
		{
			get { throw new NotSupportedException(); }
		}


		public ReadOnlyCollection<LdapNameForm> NameForms
		{
			get { throw new NotSupportedException(); }
		}


		/// <summary>
		/// The explicit ILdapSchema lookups share one pattern: a case-insensitive map lookup that
		/// throws SchemaItemNotFoundException with the requested key in the message when nothing
		/// matches.
		/// </summary>
		LdapAttributeSyntax ILdapSchema.GetAttributeSyntax(String oid)
		{
			LdapAttributeSyntax item;
			if (!this.ldapSyntaxes.TryGetValue(oid, out item))
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					Strings.ErrorSchemaItemWasNotFoundTemplate,
					oid);
				throw new SchemaItemNotFoundException(message);
			}

			return item;
		}


		/// <summary>
		/// Both the OID and the name returned by ExtractItemName are keys in attributeTypesMap, so
		/// either form resolves to the same item.
		/// </summary>
		LdapAttributeType ILdapSchema.GetAttributeType(String oidOrName)
		{
			NtdsAttributeType item;
			if (!this.attributeTypesMap.TryGetValue(oidOrName, out item))
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					Strings.ErrorSchemaItemWasNotFoundTemplate,
					oidOrName);
				throw new SchemaItemNotFoundException(message);
			}

			return item;
		}


		LdapObjectClass ILdapSchema.GetObjectClass(String oidOrName)
		{
			NtdsObjectClass item;
			if (!this.objectClassesMap.TryGetValue(oidOrName, out item))
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					Strings.ErrorSchemaItemWasNotFoundTemplate,
					oidOrName);
				throw new SchemaItemNotFoundException(message);
			}

			return item;
		}


		public LdapMatchingRule GetMatchingRule(String oidOrName)
		{
			InitializeMatchingRules();

			LdapMatchingRule item;
			if (!matchingRulesMap.TryGetValue(oidOrName, out item))
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					Strings.ErrorSchemaItemWasNotFoundTemplate,
					oidOrName);
				throw new SchemaItemNotFoundException(message);
			}

			return item;
		}


		public LdapMatchingRuleUse GetMatchingRuleUse(String oidOrName)
		{
			throw new NotImplementedException();
		}


		public LdapContentRule GetContentRule(String oidOrName)
		{
			LdapContentRule item;
			if (!this.contentRulesMap.TryGetValue(oidOrName, out item))
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					Strings.ErrorSchemaItemWasNotFoundTemplate,
					oidOrName);
				throw new SchemaItemNotFoundException(message);
			}
			return item;
		}


		public LdapStructureRule GetStructureRule(String oidOrName)
		{
			throw new NotImplementedException();
		}


		public LdapNameForm GetNameForm(String oidOrName)
		{
			throw new NotImplementedException();
		}


		/// <summary>
		/// The Find overloads return a new array of every item matching the predicate, in stored
		/// order; syntaxes go through LdapSchemaItem.Find because they sit in a dictionary rather
		/// than an array.
		/// </summary>
		LdapAttributeSyntax[] ILdapSchema.Find(Predicate<LdapAttributeSyntax> match)
		{
			return LdapSchemaItem.Find(this.ldapSyntaxes.Values, match);
		}


		LdapAttributeType[] ILdapSchema.Find(Predicate<LdapAttributeType> match)
		{
			LdapAttributeType[] collection = this.attributeTypes;
			return Array.FindAll(collection, match);
		}


		LdapObjectClass[] ILdapSchema.Find(Predicate<LdapObjectClass> match)
		{
			LdapObjectClass[] collection = this.objectClasses;
			return Array.FindAll(collection, match);
		}


		LdapMatchingRule[] ILdapSchema.Find(Predicate<LdapMatchingRule> match)
		{
			InitializeMatchingRules();
			return Array.FindAll(matchingRules, match);
		}


		LdapMatchingRuleUse[] ILdapSchema.Find(Predicate<LdapMatchingRuleUse> match)
		{
			throw new NotImplementedException();
		}


		LdapContentRule[] ILdapSchema.Find(Predicate<LdapContentRule> match)
		{
			return Array.FindAll(this.contentRules, match);
		}


		LdapStructureRule[] ILdapSchema.Find(Predicate<LdapStructureRule> match)
		{
			throw new NotImplementedException();
		}


		LdapNameForm[] ILdapSchema.Find(Predicate<LdapNameForm> match)
		{
			throw new NotImplementedException();
		}


		/// <summary>
		/// The TryGet forms perform the same lookups as the Get forms but return null on a miss,
		/// since TryGetValue leaves the out value at its default.
		/// </summary>
		LdapAttributeSyntax ILdapSchema.TryGetAttributeSyntax(String oid)
		{
			LdapAttributeSyntax item;
			this.ldapSyntaxes.TryGetValue(oid, out item);
			return item;
		}


		LdapAttributeType ILdapSchema.TryGetAttributeType(String oidOrName)
		{
			NtdsAttributeType item;
			this.attributeTypesMap.TryGetValue(oidOrName, out item);
			return item;
		}


		LdapObjectClass ILdapSchema.TryGetObjectClass(String oidOrName)
		{
			NtdsObjectClass item;
			this.objectClassesMap.TryGetValue(oidOrName, out item);
			return item;
		}


		public LdapMatchingRule TryGetMatchingRule(String oidOrName)
		{
			InitializeMatchingRules();

			LdapMatchingRule item;
			matchingRulesMap.TryGetValue(oidOrName, out item);
			return item;
		}


		public LdapMatchingRuleUse TryGetMatchingRuleUse(String oidOrName)
		{
			throw new NotImplementedException();
		}


		public LdapContentRule TryGetContentRule(String oidOrName)
		{
			LdapContentRule item;
			this.contentRulesMap.TryGetValue(oidOrName, out item);
			return item;
		}


		public LdapStructureRule TryGetStructureRule(String oidOrName)
		{
			throw new NotImplementedException();
		}


		public LdapNameForm TryGetNameForm(String oidOrName)
		{
			throw new NotImplementedException();
		}


		/// <summary>
		/// Lists the distinct NTDS syntax instances collected by CollectAndConstructSyntaxes as a
		/// fresh array snapshot; this differs from the explicit ILdapSchema view, which is keyed by
		/// LDAP syntax OID.
		/// </summary>
		public ReadOnlyCollection<NtdsAttributeSyntax> AttributeSyntaxes
		{
			get
			{
				NtdsAttributeSyntax[] collection = new NtdsAttributeSyntax[this.ntdsSyntaxes.Count];
				this.ntdsSyntaxes.Values.CopyTo(collection, 0);
				return new ReadOnlyCollection<NtdsAttributeSyntax>(collection);
			}
		}


		public ReadOnlyCollection<NtdsAttributeType> AttributeTypes
		{
			get { return new ReadOnlyCollection<NtdsAttributeType>(this.attributeTypes); }
		}


		public ReadOnlyCollection<NtdsObjectClass> ObjectClasses
		{
			get { return new ReadOnlyCollection<NtdsObjectClass>(this.objectClasses); }
		}


		/// <summary>
		/// Looks a syntax up by value rather than by name: a throwaway probe syntax is built from
		/// the three inputs and matched through NtdsAttributeSyntaxEqualityComparer, so the result
		/// is the single shared instance stored in ntdsSyntaxes.
		/// </summary>
		public NtdsAttributeSyntax GetAttributeSyntax(
			String oid,
			Int32 xomSyntax,
			Byte[] xomObjectClass
			)
		{
			NtdsAttributeSyntax syntax = new NtdsAttributeSyntax(
				oid, null, true, xomSyntax, xomObjectClass, NtdsSyntax.Custom);

			NtdsAttributeSyntax item;
			if (this.ntdsSyntaxes.TryGetValue(syntax, out item))
			{
				return item;
			}

			// Builds the key text for the not-found message, for example oid "1.2.3", xomSyntax 5
			// and a null class give "1.2.3:5:<null>"; a non-null class is rendered by
			// Transform.ToHexString.
			String[] temp = new String[] { oid, xomSyntax.ToString(CultureInfo.InvariantCulture),
				(xomObjectClass != null) ? Transform.ToHexString(xomObjectClass) : "<null>" };

			String message = String.Format(
				CultureInfo.InvariantCulture,
				Strings.ErrorSchemaItemWasNotFoundTemplate,
				String.Join(":", temp));
			throw new SchemaItemNotFoundException(message);
		}


		public NtdsAttributeType GetAttributeType(String oidOrName)
		{
			NtdsAttributeType item;
			if (!this.attributeTypesMap.TryGetValue(oidOrName, out item))
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					Strings.ErrorSchemaItemWasNotFoundTemplate,
					oidOrName);
				throw new SchemaItemNotFoundException(message);
			}

			return item;
		}


		public NtdsObjectClass GetObjectClass(String oidOrName)
		{
			NtdsObjectClass item;
			if (!this.objectClassesMap.TryGetValue(oidOrName, out item))
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					Strings.ErrorSchemaItemWasNotFoundTemplate,
					oidOrName);
				throw new SchemaItemNotFoundException(message);
			}

			return item;
		}


		/// <summary>
		/// Public typed Find overloads mirror the explicit ILdapSchema ones but return the
		/// NTDS-specific item types.
		/// </summary>
		public NtdsAttributeSyntax[] Find(Predicate<NtdsAttributeSyntax> match)
		{
			return LdapSchemaItem.Find(this.ntdsSyntaxes.Values, match);
		}


		public NtdsAttributeType[] Find(Predicate<NtdsAttributeType> match)
		{
			NtdsAttributeType[] collection = this.attributeTypes;
			return Array.FindAll(collection, match);
		}


		public NtdsObjectClass[] Find(Predicate<NtdsObjectClass> match)
		{
			NtdsObjectClass[] collection = this.objectClasses;
			return Array.FindAll(collection, match);
		}


		public NtdsAttributeSyntax TryGetAttributeSyntax(
			String oid,
			Int32 xomSyntax,
			Byte[] xomObjectClass
			)
		{
			NtdsAttributeSyntax syntax = new NtdsAttributeSyntax(
				oid, null, true, xomSyntax, xomObjectClass, NtdsSyntax.Custom);

			NtdsAttributeSyntax item;
			this.ntdsSyntaxes.TryGetValue(syntax, out item);
			return item;
		}


		public NtdsAttributeType TryGetAttributeType(String oidOrName)
		{
			NtdsAttributeType item;
			this.attributeTypesMap.TryGetValue(oidOrName, out item);
			return item;
		}


		public NtdsObjectClass TryGetObjectClass(String oidOrName)
		{
			NtdsObjectClass item;
			this.objectClassesMap.TryGetValue(oidOrName, out item);
			return item;
		}


		/// <summary>
		/// Writes the version first and then the identity, timestamp and the three item arrays;
		/// maps, syntax tables and matching rules are not written because OnDeserialization and
		/// InitializeMatchingRules rebuild them.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(
			SerializationInfo info,
			StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			info.AddValue("versionNumber", SerializationLayoutVersion);
			info.AddValue("name", this.contextId);
			info.AddValue("dn", this.distinguishedName);
			info.AddValue("modifyTimeStamp", this.modifyTimestamp);
			info.AddValue("attributeTypes", this.attributeTypes);
			info.AddValue("objectClasses", this.objectClasses);
			info.AddValue("ditContentRules", this.contentRules);
		}


		/// <summary>
		/// Rebuilds state from the deserialized arrays. Initialize keeps each array, since it is
		/// the same object passed in, and builds its map. The syntax tables are then refilled from
		/// the attribute types. FinalConstruct is not called here.
		/// </summary>
		public void OnDeserialization(Object sender)
		{
			this.Initialize(this.attributeTypes);
			this.Initialize(this.objectClasses);
			this.Initialize(this.contentRules);

			this.CollectAndConstructSyntaxes();
		}


		public NtdsContextIdentifier ContextId
		{
			get { return this.contextId; }
			protected set { this.contextId = value; }
		}


		public String DistinguishedName
		{
			get { return this.distinguishedName; }
			protected set { this.distinguishedName = value; }
		}


		/// <summary>
		/// Opens a connection for the caller's server and credential only for the duration of the
		/// fetch; the using block disposes it even when loading or fetching throws.
		/// </summary>
		internal static NtdsSchema GetSchema(
			NtdsServerInfo serverInfo,
			NtdsQueryPolicies queryPolicies
			)
		{
			using (LdapConnection connection = new LdapConnectionBuilder(
				serverInfo.DirectoryIdentifier,
				serverInfo.Credential
			).Build())
			{
				return GetSchema(new FetchingContext(connection, serverInfo.RootDse, queryPolicies));
			}
		}


		/// <summary>
		/// Carries the open connection, root DSE and query policies through the private fetch
		/// helpers; it does not own the connection, which the caller's using block disposes.
		/// </summary>
		private class FetchingContext
		{
			private LdapConnection connection;
			private NtdsRootDse rootDse;
			private NtdsQueryPolicies queryPolicies;


			public FetchingContext(
				LdapConnection connection,
				NtdsRootDse rootDse,
				NtdsQueryPolicies queryPolicies
				)
			{
				this.connection = connection;
				this.rootDse = rootDse;
				this.queryPolicies = queryPolicies;
			}


			public LdapConnection Connection
			{
				get { return this.connection; }
			}


			public NtdsRootDse RootDse
			{
				get { return this.rootDse; }
			}


			public NtdsQueryPolicies QueryPolicies
			{
				get { return this.queryPolicies; }
			}
		}


		/// <summary>
		/// A cache hit is reused only after comparing it with the server: one extra base search
		/// reads the live modifyTimeStamp, and a strictly newer server value revokes the cached
		/// copy. An equal or older value keeps the cached schema.
		/// </summary>
		private static NtdsSchema GetSchema(FetchingContext context)
		{
			NtdsContextIdentifier contextId = context.RootDse.NtdsContextIdentifier;

			NtdsSchemaCache cache = new NtdsSchemaCache();
			NtdsSchema result = (NtdsSchema)cache.Load(contextId);

			if (result != null)
			{
				// This round trip runs on every cache hit, so a server that cannot return its
				// timestamp makes GetSchema throw even when a cached copy exists.
				DateTime modifyTimestamp = FetchModifyTimestamp(context);
				if (modifyTimestamp > result.ModifyTimestamp)
				{
					// The schema has been changed; need to reload.
					LogMessageSchemaIsOutOfDate(
						contextId, result.ModifyTimestamp, modifyTimestamp);

					cache.Revoke(contextId);
					result = null;
				}
			}

			// Reached on a cache miss or after revocation; the freshly fetched schema replaces the
			// cache entry for this context.
			if (result == null)
			{
				result = FetchSchema(context);
				cache.Save(result);
			}

			return result;
		}


		protected static void LogMessageSchemaIsOutOfDate(
			NtdsContextIdentifier contextId,
			DateTime cachedTimestamp,
			DateTime currentTimestamp
			)
		{
			String message = String.Format(
				CultureInfo.CurrentCulture,
				ServerInfoStrings.InfoSchemaCacheIsOutOfDataTemplate,
				contextId,
				cachedTimestamp,
				currentTimestamp);
			Logger.Log(MessageType.Information, message);
		}


		/// <summary>
		/// Lets other code check schema freshness without loading the schema; it builds and
		/// disposes its own connection and uses the query policies held by serverInfo.
		/// </summary>
		internal static DateTime FetchModifyTimestamp(
			NtdsServerInfo serverInfo
			)
		{
			using (LdapConnection connection = new LdapConnectionBuilder(
				serverInfo.DirectoryIdentifier,
				serverInfo.Credential
			).Build())
			{
				return FetchModifyTimestamp(new FetchingContext(
					connection, serverInfo.RootDse, serverInfo.QueryPolicies));
			}
		}


		/// <summary>
		/// Reads only modifyTimeStamp from the subschema subentry with a base-scope search. Exactly
		/// one entry and a present attribute are required, and the first value is parsed as
		/// generalized time.
		/// </summary>
		private static DateTime FetchModifyTimestamp(FetchingContext context)
		{
			SearchRequest request = new SearchRequest(context.RootDse.SubschemaSubentry,
				"(objectClass=subSchema)", SearchScope.Base, "modifyTimeStamp");

			SearchResponse response = null;
			try
			{
				response = (SearchResponse)context.Connection.SendRequest(request);
			}
			catch (DirectoryException exc)
			{
				String errorMessage = String.Format(
					CultureInfo.InvariantCulture,
					ServerInfoStrings.ErrorCantGetRootDseEntryTemplate,
					context.RootDse.SubschemaSubentry,
					context.Connection.Directory);
				ThrowDirectoryComException(exc, errorMessage, context);
			}
			// ThrowDirectoryComException always throws, so this point is reached only with a
			// response; zero or several entries are reported as a missing attribute.
			if (response.Entries.Count != 1)
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					ServerInfoStrings.ErrorAttributeNotFoundTemplate,
					"modifyTimeStamp");
				throw new SchemaItemNotFoundException(message);
			}

			DirectoryAttribute attribute = response.Entries[0].Attributes["modifyTimeStamp"];
			if (attribute == null)
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					ServerInfoStrings.ErrorAttributeNotFoundTemplate,
					"modifyTimeStamp");
				throw new SchemaItemNotFoundException(message);
			}

			try
			{
				// Any parse failure is wrapped in SchemaException carrying the raw value and the
				// original exception as inner exception.
				return Transform.ParseGeneralizedTime(attribute[0].ToString());
			}
			catch (Exception exc)
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					ServerInfoStrings.ErrorCantParseModifyTimestampTemplate,
					attribute[0]);
				throw new SchemaException(message, exc);
			}
		}


		/// <summary>
		/// Builds a complete schema in one pass. It takes the subschema entry's modifyTimeStamp,
		/// pages in all schema-partition entries, parses each attributeTypes and objectClasses
		/// value, tags it with the context extension and pairs it with its entry. Content rules
		/// follow, then FinalConstruct.
		/// </summary>
		private static NtdsSchema FetchSchema(FetchingContext context)
		{
			NtdsRootDse rootDse = context.RootDse;
			LdapConnection	connection = context.Connection;

			NtdsSchema schema = new NtdsSchema();
			schema.contextId = rootDse.NtdsContextIdentifier;
			schema.DistinguishedName = rootDse.SubschemaSubentry;

			// Requests the schema description attributes from the subschema subentry in a single
			// base-scope search.
			SearchRequest request = new SearchRequest(rootDse.SubschemaSubentry, "(objectClass=subSchema)",
				SearchScope.Base, LdapSchemaAttributes);

			SearchResponse response = null;
			try
			{
				response = (SearchResponse)connection.SendRequest(request);
			}
			catch (DirectoryException exc)
			{
				String errorMessage = String.Format(
					CultureInfo.InvariantCulture,
					ServerInfoStrings.ErrorCantGetEntryTemplate,
					context.RootDse.SubschemaSubentry,
					context.Connection.Directory);
				ThrowDirectoryComException(exc, errorMessage, context);
			}

			SearchResultEntry entry = response.Entries[0];

			DirectoryAttribute attribute = entry.Attributes["modifyTimeStamp"];
			if (attribute == null)
			{
				String message = String.Format(
					CultureInfo.InvariantCulture,
					ServerInfoStrings.ErrorAttributeNotFoundTemplate,
					"modifyTimeStamp");
				throw new SchemaException(message);
			}
			// The timestamp stored here is the one GetSchema later compares with the live server
			// value to decide whether the cache is stale.
			schema.modifyTimestamp = Transform.ParseGeneralizedTime(attribute[0].ToString());

			// The number of subschema entries returned only sizes the dictionary's initial
			// capacity; the real entry count comes from the paged search.
			Dictionary<String, SearchResultEntry> cn2entries = FetchNtdsSchemaEntries(
				context, response.Entries.Count);

			LdapSchemaExtension extension;
			if (rootDse.ServerKind == NtdsServerKind.ActiveDirectoryApplicationMode)
			{
				// All items in ADAM directory are defined in corresponding backend.
				// So all compatible servers may share the same schema cache.
				// In order to do this we should use pseudo forest name in extension's values.
				extension = new LdapSchemaExtension(
					XDaldalioAdmContextExtension, new String[] { BackendPseudoForestName });
			}
			else
			{
				// Outside application mode, every parsed item carries this schema's own context
				// identifier as its extension value, so items from different contexts stay
				// distinguishable.
				extension = new LdapSchemaExtension(
					XDaldalioAdmContextExtension, new String[] { schema.contextId.ToString() });
			}

			// Each value is one attribute type description; the array keeps server order, and
			// Initialize later rejects an empty list.
			attribute = entry.Attributes["attributeTypes"];
			NtdsAttributeType[] collection = new NtdsAttributeType[attribute.Count];
			for (Int32 i = 0; i < attribute.Count; i++)
			{
				SchemaParserItem parserItem = SchemaParser.Parse(attribute[i].ToString());
				parserItem.AddExtension(extension);

				// The first name in the parsed description is the key into cn2entries, which is
				// keyed by lDAPDisplayName and matched case-insensitively.
				String commonName = parserItem.Names[0];

				SearchResultEntry fetched;
				if (!cn2entries.TryGetValue(commonName, out fetched))
				{
					String message = String.Format(
						CultureInfo.CurrentCulture,
						Strings.FailedLoadSchemaInfoForPropertyTemplate,
						commonName);
					// An attribute type whose schema-partition entry was not returned stops the
					// whole load with a DirectoryComException built from a Win32 code, rather than
					// producing a partial schema.
					throw new DirectoryComException(message, ComHresult.FromWin32(8240));
				}

				collection[i] = new NtdsAttributeType(fetched, parserItem);
			}
			schema.Initialize(collection);

			// Object classes follow the same parse, tag and pair steps as attribute types,
			// collected in a list passed to Initialize.
			attribute = entry.Attributes["objectClasses"];
			List<NtdsObjectClass> classes = new List<NtdsObjectClass>();
			for (Int32 i = 0; i < attribute.Count; i++)
			{
				SchemaParserItem parserItem = SchemaParser.Parse(attribute[i].ToString());
				parserItem.AddExtension(extension);

				String commonName = parserItem.Names[0];

				SearchResultEntry fetched;
				if (!cn2entries.TryGetValue(commonName, out fetched))
				{
					String message = String.Format(
						CultureInfo.CurrentCulture,
						Strings.FailedLoadSchemaInfoForObjectClassTemplate,
						commonName);
					throw new DirectoryComException(message, ComHresult.FromWin32(8240));
				}

				classes.Add(new NtdsObjectClass(fetched, parserItem));
			}
			schema.Initialize(classes);

			attribute = entry.Attributes["ditContentRules"];

			// ditContentRules may be absent from the entry, in which case an empty array is built
			// and Initialize accepts it because content rules are allowed to be empty.
			Int32 count = (attribute != null) ? attribute.Count : 0;
			LdapContentRule[] ldapContentRules = new LdapContentRule[count];

			for (Int32 i = 0; i < count; i++)
			{
				SchemaParserItem parserItem = SchemaParser.Parse(attribute[i].ToString());
				parserItem.AddExtension(extension);

				ldapContentRules[i] = new LdapContentRule(parserItem);
			}
			// Content rules need no schema-partition entry; they are built from the parsed
			// description alone.
			schema.Initialize(ldapContentRules);

			// Runs only after all three Initialize calls, because item finalization resolves
			// references through the maps filled there.
			schema.FinalConstruct();
			return schema;
		}


		/// <summary>
		/// Collects every attributeSchema and classSchema entry directly under the schema naming
		/// context, keyed by lDAPDisplayName with invariant-culture case-insensitive comparison.
		/// When two entries share a name, the first one received is kept.
		/// </summary>
		private static Dictionary<String, SearchResultEntry> FetchNtdsSchemaEntries(
			FetchingContext context,
			Int32 resultCapacity
			)
		{
			StringComparer stringComparer = StringComparer.InvariantCultureIgnoreCase;
			Dictionary<String, SearchResultEntry> result =
				new Dictionary<String, SearchResultEntry>(resultCapacity, stringComparer);

			// Page size comes from the server's MaxPageSize query policy, defaulting to 1000; the
			// explicit cast throws InvalidOperationException if the lookup yields null.
			Int32? maxPageSize = context.QueryPolicies.SafeGetValue(
				"MaxPageSize",
				new Int32?(1000));

			PageResultRequestControl requestControl = new PageResultRequestControl((Int32)maxPageSize);
			SearchRequest request = new SearchRequest(
				context.RootDse.SchemaNamingContext,
				NtdsSchemaFilter,
				SearchScope.OneLevel,
				NtdsSchemaAttributes);
			// The same request object is resent on each page; only the cookie inside
			// requestControl changes between iterations.
			request.Controls.Add(requestControl);

			for (; ; )
			{
				SearchResponse response = null;
				try
				{
					response = (SearchResponse)context.Connection.SendRequest(request);
				}
				catch (DirectoryException exc)
				{
					String errorMessage = String.Format(
						CultureInfo.InvariantCulture,
						ServerInfoStrings.ErrorCantGetEntryTemplate,
						context.RootDse.SchemaNamingContext,
						context.Connection.Directory);
					ThrowDirectoryComException(exc, errorMessage, context);
				}

				// An entry lacking lDAPDisplayName cannot be keyed, so it aborts the load with
				// SchemaException.
				foreach (SearchResultEntry entry in response.Entries)
				{
					DirectoryAttribute attribute = entry.Attributes["lDAPDisplayName"];
					if (attribute == null)
					{
						String message = String.Format(
							CultureInfo.InvariantCulture,
							ServerInfoStrings.ErrorAttributeNotFoundTemplate,
							"lDAPDisplayName");
						throw new SchemaException(message);
					}

					String lDAPDisplayName = attribute[0].ToString();
					if (!result.ContainsKey(lDAPDisplayName))
					{
						result.Add(lDAPDisplayName, entry);
					}
				}

				// Every page must carry exactly one control, the paged-results response, or paging
				// cannot continue and a SchemaException is thrown.
				if (response.Controls.Length != 1)
				{
					throw new SchemaException();
				}

				PageResultResponseControl responseControl =
					response.Controls[0] as PageResultResponseControl;
				if (responseControl == null)
				{
					throw new SchemaException();
				}

				// An empty cookie is the server's signal that the last page has been delivered.
				if (responseControl.Cookie.Length == 0)
				{
					break;
				}

				// Copying the server's cookie into the request asks for the next page on the next
				// loop pass.
				requestControl.Cookie = responseControl.Cookie;
			}

			return result;
		}


		/// <summary>
		/// Always throws: the builder turns the LDAP error into a DirectoryComException, whose
		/// message is appended after the caller's text and a CRLF, and whose ErrorCode is kept; the
		/// original DirectoryException becomes the inner exception.
		/// </summary>
		private static void ThrowDirectoryComException(
			DirectoryException e,
			String msgError,
			FetchingContext context)
		{
			DirectoryErrorExceptionBuilder builder = new DirectoryErrorExceptionBuilder(
				e, context.Connection);

			DirectoryComException exc = builder.CreateException();
			throw new DirectoryComException(
				msgError + "\r\n" + exc.Message, exc.ErrorCode, e);
		}


		/// <summary>
		/// Finishes a freshly filled schema. Each attribute type is finalized, linked attributes
		/// are paired, then object classes and content rules are finalized, and syntaxes are
		/// collected last because they read each attribute type's finished syntax.
		/// </summary>
		protected void FinalConstruct()
		{
			// Only attribute types with a LinkId take part in pairing; the list is sized to the
			// full array but usually holds far fewer.
			List<NtdsAttributeType> linkAttributes = new List<NtdsAttributeType>(this.attributeTypes.Length);
			foreach (NtdsAttributeType attributeType in this.attributeTypes)
			{
				attributeType.FinalConstruct(this);
				if (attributeType.LinkId != null)
				{
					linkAttributes.Add(attributeType);
				}
			}

			// Pairing is symmetric: once i is linked, its partner j also has Link set, so when the
			// loop reaches j later it is skipped. An attribute with no partner keeps a null Link.
			for (Int32 i = 0; i < linkAttributes.Count; i++)
			{
				if (linkAttributes[i].Link == null)
				{
					Int32 forwardLink = linkAttributes[i].LinkId.Value;
					// Maps a link id to its partner by flipping the lowest bit: 10 gives 10 - 0 +
					// 1 = 11, and 11 gives 11 - 2 + 1 = 10.
					Int32 backLink = forwardLink - 2 * (forwardLink % 2) + 1;

					for (Int32 j = 0; j < linkAttributes.Count; j++)
					{
						if (linkAttributes[j].LinkId == backLink)
						{
							linkAttributes[i].Link = linkAttributes[j];
							linkAttributes[j].Link = linkAttributes[i];
							break;
						}
					}
				}
			}

			foreach (NtdsObjectClass objectClass in this.objectClasses)
			{
				objectClass.FinalConstruct(this);
			}

			foreach (LdapContentRule contentRule in this.contentRules)
			{
				contentRule.FinalConstruct(this);
			}

			// Collecting syntaxes last lets the shared syntax instances replace the per-type ones
			// after every type has been finalized.
			this.CollectAndConstructSyntaxes();
		}


		/// <summary>
		/// Fills both syntax tables from the attribute types. For each NTDS syntax not yet stored,
		/// Instantiate yields the instance to keep. When that is a new object, it is bound to this
		/// schema and every attribute type whose syntax compares equal is pointed at it, so equal
		/// syntaxes end up shared.
		/// </summary>
		private void CollectAndConstructSyntaxes()
		{
			foreach (NtdsAttributeType item in this.attributeTypes)
			{
				LdapAttributeSyntax attributeSyntax = item.Syntax;
				// An LDAP syntax OID seen again on a later attribute type is ignored, keeping the
				// first instance.
				if (!this.ldapSyntaxes.ContainsKey(attributeSyntax.ObjectIdentifier))
				{
					this.ldapSyntaxes.Add(attributeSyntax.ObjectIdentifier, attributeSyntax);
				}

				NtdsAttributeSyntax ntdsSyntax = item.NtdsAttributeSyntax;
				if (!this.ntdsSyntaxes.ContainsKey(ntdsSyntax))
				{
					NtdsAttributeSyntax instance = (NtdsAttributeSyntax)ntdsSyntax.Instantiate();
					// Reference comparison: when Instantiate returns the same object, no attribute
					// type is rewritten and that object is stored as it is.
					if ((Object)ntdsSyntax != (Object)instance)
					{
						instance.Context = this;

						IEqualityComparer<NtdsAttributeSyntax> comparer =
							NtdsAttributeSyntaxEqualityComparer.Instance;

						// Scans all attribute types, including ones not yet visited by the outer
						// loop, so later types already hold the shared instance and ContainsKey
						// finds it when the outer loop reaches them.
						foreach (NtdsAttributeType type in this.attributeTypes)
						{
							if (comparer.Equals(instance, type.NtdsAttributeSyntax))
							{
								type.NtdsAttributeSyntax = instance;
							}
						}
					}

					// Key and value are the same object, which lets a probe syntax built in
					// GetAttributeSyntax retrieve the stored instance through the comparer.
					this.ntdsSyntaxes.Add(instance, instance);
				}
			}
		}


		/// <summary>
		/// Supplies the second map key for each item alongside its OID; subclasses can override it
		/// to change which name items are found by.
		/// </summary>
		protected virtual String ExtractItemName(LdapSchemaItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			return item.Name;
		}


		/// <summary>
		/// Each Initialize overload must run once per instance, because InitializeMap throws if the
		/// map already exists; attribute types and object classes must be non-empty.
		/// </summary>
		protected void Initialize(ICollection<NtdsAttributeType> collection)
		{
			InitializeArray(collection, ref this.attributeTypes);
			this.InitializeMap(collection, false, ref this.attributeTypesMap);
		}


		protected void Initialize(ICollection<NtdsObjectClass> collection)
		{
			InitializeArray(collection, ref this.objectClasses);
			this.InitializeMap(collection, false, ref this.objectClassesMap);
		}


		/// <summary>
		/// Content rules pass emptyIsOkay as true, so a server without ditContentRules still yields
		/// a valid schema.
		/// </summary>
		protected void Initialize(ICollection<LdapContentRule> collection)
		{
			InitializeArray(collection, ref this.contentRules);
			this.InitializeMap(collection, true, ref this.contentRulesMap);
		}


		/// <summary>
		/// Copies the collection into a new fixed-size array, unless the collection already is the
		/// target array, as in OnDeserialization; a null collection throws ArgumentNullException.
		/// </summary>
		private static void InitializeArray<T>(
			ICollection<T> collection,
			ref T[] array
			)
		{
			if (collection == null)
			{
				throw new ArgumentNullException("collection");
			}

			// Reference comparison: passing the field's own array leaves it untouched, so only the
			// map gets built.
			if ((Object)collection != (Object)array)
			{
				// copy the collection to the fixed size array
				array = new T[collection.Count];

				Int32 i = 0;
				foreach (T item in collection)
				{
					array[i] = item;
					++i;
				}
			}
		}


		/// <summary>
		/// Builds a case-insensitive ordinal map where each item appears under its OID and under
		/// ExtractItemName. Capacity is twice the count for those two keys, and a later item with
		/// the same key overwrites an earlier one.
		/// </summary>
		private void InitializeMap<T>(
			ICollection<T> items,
			Boolean emptyIsOkay,
			ref IDictionary<String, T> map
			)
			where T : LdapSchemaItem
		{
			// An empty collection is rejected unless the caller allows it; an empty attribute type
			// or object class list signals a failed or truncated load.
			if ((items.Count == 0) && !emptyIsOkay)
			{
				throw new ArgumentException(Strings.ErrorParamCollectionCannotBeEmpty, "items");
			}

			// Guards against rebuilding: a second Initialize call on the same instance throws
			// InvalidOperationException instead of replacing the map.
			if (map != null)
			{
				throw new InvalidOperationException();
			}

			map = new Dictionary<String, T>(items.Count * 2, StringComparer.OrdinalIgnoreCase);
			foreach (T item in items)
			{
				map[item.ObjectIdentifier] = item;
				map[this.ExtractItemName(item)] = item;
			}
		}


		/// <summary>
		/// Serializes the one-time construction of the static matching rule tables across all
		/// threads and instances.
		/// </summary>
		private static Object objectLock = new Object();
		/// <summary>
		/// The unlocked null check lets callers skip the lock once the rules exist; the second
		/// check inside the lock stops two threads that both saw null from building the tables
		/// twice.
		/// </summary>
		private static void InitializeMatchingRules()
		{
			// Double-check locking pattern.
			// see http://msdn.microsoft.com/en-us/library/ms950674.aspx
			if (matchingRules == null)
			{
				lock (objectLock)
				{
					if (matchingRules == null)
					{
						// Assigns matchingRulesMap before matchingRules, so a thread that passes the
						// unlocked check always finds the map already built.
						InitializeMatchingRulesImpl();
					}
				}
			}
		}


		/// <summary>
		/// Builds the fixed matching rule list, each with its OID, name and syntax OID, then
		/// indexes the rules by OID and by name in a case-insensitive map.
		/// </summary>
		private static void InitializeMatchingRulesImpl()
		{
			// http://msdn.microsoft.com/en-us/library/cc223242.aspx
			LdapMatchingRule[] rules = new LdapMatchingRule[]
				{
					new LdapMatchingRule(
						"2.5.13.16", "bitStringMatch", "1.3.6.1.4.1.1466.115.121.1.6"),
					new LdapMatchingRule(
						"2.5.13.13", "booleanMatch", "1.3.6.1.4.1.1466.115.121.1.7"),
					new LdapMatchingRule(
						"1.3.6.1.4.1.1466.109.114.1",
						"caseExactIA5Match",
						"1.3.6.1.4.1.1466.115.121.1.26"),
					new LdapMatchingRule(
						"2.5.13.5", "caseExactMatch", "1.3.6.1.4.1.1466.115.121.1.15"),
					new LdapMatchingRule(
						"2.5.13.6", "caseExactOrderingMatch", "1.3.6.1.4.1.1466.115.121.1.15"),
					new LdapMatchingRule(
						"2.5.13.7", "caseExactSubstringsMatch", "1.3.6.1.4.1.1466.115.121.1.58"),
					new LdapMatchingRule(
						"1.3.6.1.4.1.1466.109.114.2", "caseIgnoreIA5Match", "1.3.6.1.4.1.1466.115.121.1.26"),
					new LdapMatchingRule(
						"1.3.6.1.4.1.1466.109.114.3",
						"caseIgnoreIA5SubstringsMatch",
						"1.3.6.1.4.1.1466.115.121.1.58"),
					new LdapMatchingRule(
						"2.5.13.11", "caseIgnoreListMatch", "1.3.6.1.4.1.1466.115.121.1.41"),
					new LdapMatchingRule(
						"2.5.13.12", "caseIgnoreListSubstringsMatch", "1.3.6.1.4.1.1466.115.121.1.58"),
					new LdapMatchingRule(
						"2.5.13.2", "caseIgnoreMatch", "1.3.6.1.4.1.1466.115.121.1.15"),
					new LdapMatchingRule(
						"2.5.13.3", "caseIgnoreOrderingMatch", "1.3.6.1.4.1.1466.115.121.1.15"),
					new LdapMatchingRule(
						"2.5.13.4", "caseIgnoreSubstringsMatch", "1.3.6.1.4.1.1466.115.121.1.58"),
					new LdapMatchingRule(
						"2.5.13.31",
						"directoryStringFirstComponentMatch",
						"1.3.6.1.4.1.1466.115.121.1.15"),
					new LdapMatchingRule(
						"2.5.13.1", "distinguishedNameMatch", "1.3.6.1.4.1.1466.115.121.1.12"),
					new LdapMatchingRule(
						"2.5.13.27", "generalizedTimeMatch", "1.3.6.1.4.1.1466.115.121.1.24"),
					new LdapMatchingRule(
						"2.5.13.28",
						"generalizedTimeOrderingMatch",
						"1.3.6.1.4.1.1466.115.121.1.24"),
					new LdapMatchingRule(
						"2.5.13.29",
						"integerFirstComponentMatch",
						"1.3.6.1.4.1.1466.115.121.1.27"),
					new LdapMatchingRule(
						"2.5.13.14", "integerMatch", "1.3.6.1.4.1.1466.115.121.1.27"),
					new LdapMatchingRule(
						"2.5.13.15", "integerOrderingMatch", "1.3.6.1.4.1.1466.115.121.1.27"),
					new LdapMatchingRule(
						"2.5.13.33", "keywordMatch", "1.3.6.1.4.1.1466.115.121.1.15"),
					new LdapMatchingRule(
						"2.5.13.8", "numericStringMatch", "1.3.6.1.4.1.1466.115.121.1.36"),
					new LdapMatchingRule(
						"2.5.13.9", "numericStringOrderingMatch", "1.3.6.1.4.1.1466.115.121.1.36"),
					new LdapMatchingRule(
						"2.5.13.10", "numericStringSubstringsMatch", "1.3.6.1.4.1.1466.115.121.1.36"),
					new LdapMatchingRule(
						"2.5.13.30",
						"objectIdentifierFirstComponentMatch",
						"1.3.6.1.4.1.1466.115.121.1.38"),
					new LdapMatchingRule(
						"2.5.13.0", "objectIdentifierMatch", "1.3.6.1.4.1.1466.115.121.1.38"),
					new LdapMatchingRule(
						"2.5.13.17", "octetStringMatch", "1.3.6.1.4.1.1466.115.121.1.40"),
					new LdapMatchingRule(
						"2.5.13.18", "octetStringOrderingMatch", "1.3.6.1.4.1.1466.115.121.1.40"),
					new LdapMatchingRule(
						"2.5.13.20", "telephoneNumberMatch", "1.3.6.1.4.1.1466.115.121.1.50"),
					new LdapMatchingRule(
						"2.5.13.21",
						"telephoneNumberSubstringsMatch",
						"1.3.6.1.4.1.1466.115.121.1.58"),
					new LdapMatchingRule(
						"2.5.13.23", "uniqueMemberMatch", "1.3.6.1.4.1.1466.115.121.1.34"),
					new LdapMatchingRule(
						"2.5.13.32", "wordMatch", "1.3.6.1.4.1.1466.115.121.1.15"),
					new LdapMatchingRule(
						"1.2.840.113556.1.4.803", "IntegerBitAndMatch", "1.3.6.1.4.1.1466.115.121.1.27"),
					new LdapMatchingRule(
						"1.2.840.113556.1.4.804", "IntegerBitAndOR", "1.3.6.1.4.1.1466.115.121.1.27"),
					new LdapMatchingRule(
						"1.2.840.113556.1.4.1941", "InChainMatch", "1.3.6.1.4.1.1466.115.121.1.12"),
				};

			// Built in a local first so the static fields are assigned only after the table is
			// complete.
			IDictionary<String, LdapMatchingRule> map =
				new Dictionary<String, LdapMatchingRule>(StringComparer.OrdinalIgnoreCase);
			foreach (LdapMatchingRule item in rules)
			{
				map[item.ObjectIdentifier] = item;
				map[item.Name] = item;
			}

			matchingRulesMap = map;
			matchingRules = rules;
		}


		/// <summary>
		/// Written first by GetObjectData and compared by the deserialization constructor; a stream
		/// holding any other value makes deserialization throw SerializationException, so changing
		/// it invalidates every previously serialized schema.
		/// </summary>
		private const Int32 SerializationLayoutVersion = 537396246;
		/// <summary>
		/// Name of the extension FetchSchema adds to every parsed item; its single value is either
		/// BackendPseudoForestName or the context identifier string.
		/// </summary>
		public const String XDaldalioAdmContextExtension = "X-DALDALIO-ADM-CONTEXT";
		public const String BackendPseudoForestName = "Backend";

		/// <summary>
		/// Selects both attribute and class definitions in one one-level search under the schema
		/// naming context.
		/// </summary>
		private const String NtdsSchemaFilter = "(|(objectClass=attributeSchema)(objectClass=classSchema))";

		/// <summary>
		/// Attributes requested from the subschema subentry in FetchSchema's base-scope search.
		/// </summary>
		private static String[] LdapSchemaAttributes = new String[]
		{
			"modifyTimeStamp",
			"ldapSyntaxes",
			"attributeTypes",
			"objectClasses",
			"matchingRules",
			"matchingRuleUse",
			"ditContentRules",
			"nameForms",
			"ditStructureRules",
			"extendedAttributeInfo",
			"extendedClassInfo"
		};


		/// <summary>
		/// Attributes requested for each schema-partition entry; lDAPDisplayName is required to key
		/// the entry, and the fetched entries are handed to the NtdsAttributeType and
		/// NtdsObjectClass constructors.
		/// </summary>
		private static String[] NtdsSchemaAttributes = new String[]
		{
			"cn",
			"attributeSyntax",
			"oMSyntax",
			"schemaIDGUID",
			"lDAPDisplayName",
			"rangeLower",
			"rangeUpper",
			"linkID",
			"searchFlags",
			"isDefunct",
			"isMemberOfPartialAttributeSet",
			"oMObjectClass",
			"possSuperiors",
			"possibleInferiors",
			"rDNAttID",
			"auxiliaryClass",
			"defaultSecurityDescriptor",
			"systemFlags",
			"objectClassCategory",
			"systemOnly",
			"systemAuxiliaryClass",
			"systemPossSuperiors",
			"systemMayContain",
			"systemMustContain",
			"adminDisplayName"
		};
	}
}
