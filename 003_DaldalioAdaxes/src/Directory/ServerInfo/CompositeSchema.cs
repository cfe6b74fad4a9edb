namespace Daldalio.Adaxes.Directory.ServerInfo
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Security.Permissions;
	using System.Globalization;


	/// <summary>
    /// Class represents composite Active Directory schema.
    /// This schema contains all schema items (attributes, classes, rules) from base schema items
    /// from its source schemas.
    /// </summary>
	[Serializable]
    internal abstract class CompositeSchema : NtdsSchema
    {
        #region Fields

		/// <summary>
		/// A hash of modify timestamps schemas source of the composite one.
		/// </summary>
		private int hashedTimestamp;

		private const string modifyTimeStampHashName = "ModifyTimeStampHash";
        #endregion

        #region Constructors
        /// <summary>
        /// A constructor.
        /// </summary>
		protected CompositeSchema()
        {
        }

        /// <summary>
		/// Initializes a new instance of the schema class with serialized data.
        /// </summary>
		/// <param name="info">The SerializationInfo that holds the serialized object data.</param>
		/// <param name="context">The StreamingContext that contains contextual information.</param>
		protected CompositeSchema(SerializationInfo info, StreamingContext context) : base(info, context)
        {
			if (info == null)
				throw new ArgumentNullException("info");

			hashedTimestamp = info.GetInt32(modifyTimeStampHashName);
		}
        #endregion

		#region Properties
		/// <summary>
		/// A hash of all modify timestamps of the schema sources, used for cache control.
		/// </summary>
		public int ModifyTimestampHash
		{
			get { return hashedTimestamp; }
			protected set { hashedTimestamp = value; }
		}
		#endregion

		/// <summary>
		/// Implements ISerializable interface.
		/// </summary>
		/// <param name="info">The SerializationInfo to populate with data.</param>
		/// <param name="context">The destination for this serialization.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			base.GetObjectData(info, context);

			info.AddValue(modifyTimeStampHashName, hashedTimestamp);
		}

		#region Initialization

		/// <summary>
		/// Initializes a composite schema based on array of schema objects.
		/// </summary>
		/// <param name="schemas">Array of schema objects.</param>
		protected void InitializeItems(ICollection<INtdsSchema> schemas)
        {
            // Create dictionaries with schema items indexed by OID
            Dictionary<string, NtdsAttributeType> attributeTypes = new Dictionary<string, NtdsAttributeType>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, NtdsObjectClass> objectClasses = new Dictionary<string, NtdsObjectClass>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, LdapContentRule> contentRules = new Dictionary<string, LdapContentRule>(StringComparer.OrdinalIgnoreCase);

			// Fill accumulators with merged items
			foreach (INtdsSchema schema in schemas)
			{
				// Sources are merged in collection order, so for an OID present in both, the later
				// source's item merges over the earlier one.
				MergeItems(schema.AttributeTypes, attributeTypes);
				MergeItems(schema.ObjectClasses, objectClasses);
				MergeItems(schema.ContentRules, contentRules);
			}

			// Add artificial items to support external object types to backend AD forest.
			AddArtificialSchemaItems(attributeTypes, objectClasses, contentRules);

			// Add objectclass extentions
			ProcessObjectClassExtentions(objectClasses);
			
            // The hash is stored here, before Initialize, and GetSchema compares it against a
            // freshly computed one to decide expiry.
            this.ModifyTimestampHash = GetModifyTimestampHash(schemas);

			// Merge with essential schema items and processing references
			Initialize(attributeTypes.Values);
			Initialize(objectClasses.Values);
			Initialize(contentRules.Values);

			// Final construction of schema
			FinalConstruct();
        }

		private static void AddArtificialSchemaItems(Dictionary<string, NtdsAttributeType> attributeTypes, Dictionary<string, NtdsObjectClass> objectClasses, Dictionary<string, LdapContentRule> contentRules)
		{
			AddArtificialSchemaItemsContext context = new AddArtificialSchemaItemsContext(attributeTypes, objectClasses, contentRules);

			// Artificial mailbox classes are added only when this attribute exists in the merged
			// schema.
			if (context.HasAttribute("1.2.840.113556.1.4.7000.102.50855"))
				ArtificialObjectClassProvider.MailboxClassProvider.AddSchemaObjectClasses(context);
		}

		/// <summary>
		/// Merges items in the corresponding schema items collection. 
		/// Merging is leveraging object identifiers of schema items.
		/// </summary>
		/// <typeparam name="T">Type of schema item.</typeparam>
		/// <param name="items">A collection of items to merge.</param>
		/// <param name="accumulator">Where to store merged items.</param>
		private static void MergeItems<T>(
			ICollection<T> items, 
			IDictionary<string, T> accumulator) where T : LdapSchemaItem
		{
			foreach (T item in items)
			{
				T value;

				// Keys compare OIDs case-insensitively, matching the accumulator's comparer.
				if ( accumulator.ContainsKey(item.ObjectIdentifier) )
				{
					// Rewrite exisiting item attribute type with new one
					value = (T)item.Merge(accumulator[item.ObjectIdentifier]);
				}
				else
				{
					// Add new item
					value = (T)item.Clone();
				}

				// Add item to collection indexed by its object identifier
				accumulator[item.ObjectIdentifier] = value;
			}
		}

		private static void ProcessObjectClassExtentions(IDictionary<string, NtdsObjectClass> classeses)
		{
			List<NtdsObjectClass> processedItems = new List<NtdsObjectClass>();

			// Resolve objectclass extention info
			foreach (var classNamePair in classeses)
			{
				// A HashSet drops duplicates when the extending class and an auxiliary class
				// resolve to the same OID.
				HashSet<string> objectClasses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

				// Extensions are looked up by class name, not OID.
				if (objectClassExtensions.ContainsKey(classNamePair.Value.Name))
				{
					ObjectClassExtentionInfo extention = objectClassExtensions[classNamePair.Value.Name];

					// Resolve extending base objectclass
					if (!string.IsNullOrEmpty(extention.ExtendingClass))
					{
						string extendingClassOid = GetObjectClassOid(extention.ExtendingClass, classeses);
                        // Names that resolve to no class in the merged schema are skipped
                        // silently.
                        if (!string.IsNullOrEmpty(extendingClassOid))
						{
							objectClasses.Add(extendingClassOid);
						}
                    }

					// Resolve auxilary objectclasses
					foreach (var auxilaryClassName in extention.AuxilaryObjectClasses)
					{
						string auxliaryClassOid = GetObjectClassOid(auxilaryClassName, classeses);
						if (!string.IsNullOrEmpty(auxliaryClassOid))
						{
							objectClasses.Add(auxliaryClassOid);
                        }
					}
				}

				NtdsObjectClass newClass = null;

				if (objectClasses.Count > 0)
				{
					// Create new objectclass resolving references to objectclasses
					newClass = new NtdsObjectClass(classNamePair.Value, objectClasses.ToArray());
				}
				else if (!StringComparer.Ordinal.Equals(classNamePair.Value.ObjectIdentifier, "2.5.6.0"))
				{
					// Check that class does not have our extension
					var extension = classNamePair.Value.FindExtension(XDaldalioAdmContextExtension);
					bool isBackend = false;
					// Only a class whose extension holds exactly one value equal to the backend
					// pseudo-forest name counts as backend.
					if (extension != null && extension.Values.Count == 1 && extension.Values[0] == BackendPseudoForestName)
						isBackend = true;

					// For non-backend we implement fictive parent class
					if (!isBackend)
					{
						// Every other non-backend class without configured extensions gets the
						// fixed fictive parent OID.
						newClass = new NtdsObjectClass(classNamePair.Value, new[] { "1.3.6.1.4.1.15741.2.2.28" });
					}
				}

				// If we created new class replace old one with new one
				if (newClass != null)
				{
					// Replacements are collected and applied after the loop because the dictionary
					// cannot be modified while it is being enumerated.
					processedItems.Add(newClass);
				}
			}

			foreach (var classNamePair in processedItems)
				classeses[classNamePair.ObjectIdentifier] = classNamePair;
		}

		private static string GetObjectClassOid(string oidOrName, IDictionary<string, NtdsObjectClass> classeses)
		{
			// An exact OID key is tried first; otherwise a linear, case-insensitive search by name
			// returns the first match.
			if (classeses.ContainsKey(oidOrName))
				return oidOrName;
			
			foreach (var classInfo in classeses.Values)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(classInfo.Name, oidOrName))
					return classInfo.ObjectIdentifier;
			}

			return null;
		}

		/// <summary>
		/// Gets a hash based on modify timestamps of schema sources
		/// </summary>
		/// <param name="schemas">Source schemas.</param>
		/// <returns>Modify timestamps hash.</returns>
		protected static int GetModifyTimestampHash(ICollection<INtdsSchema> schemas)
		{
			int hash = 0x34AB2FA1;
			foreach (NtdsSchema schema in schemas)
			{
				// XOR makes the hash independent of source order; two sources with equal
				// timestamps cancel each other out.
				hash ^= schema.ModifyTimestamp.GetHashCode();
			}
			// Folding in the extensions hash makes a configuration change invalidate cached
			// schemas even when source timestamps are unchanged.
			hash ^= objectclassExtensionsHash; 
			return hash;
		}

		#endregion

		#region Helpers
		/// <summary>
		/// Creates a context identifier irrespective to index of schema objects in array.
		/// </summary>
		/// <param name="type">Source schema type.</param>
		/// <param name="schemas">Array of schema objects.</param>
		/// <returns>An instance of context identifier.</returns>
		protected internal static NtdsContextIdentifier CreateContextIdentifier(Type type, ICollection<INtdsSchema> schemas)
        {
            string[] identifiers = new string[schemas.Count];
            int i = 0;
            foreach (INtdsSchema schema in schemas)
                identifiers[i++] = schema.ContextId.ToString();
			// Sorting makes the identifier independent of schema order; e.g. "b" and "a" give
			// "a$b@AdaxesSchema".
			Array.Sort(identifiers, StringComparer.OrdinalIgnoreCase);
            return new NtdsContextIdentifier(string.Join("$", identifiers) + "@" + type.Name);
        }

		/// <summary>
		/// Creates distinguished name for composite schema 
		/// on the base different schemas sources.
		/// </summary>
		/// <param name="schemas">Array of schema objects.</param>
		/// <returns>Copmosed schema distinguished name.</returns>
		protected static string CreateDistinguishedName(ICollection<INtdsSchema> schemas)
		{
			string[] distinguishedNames = new string[schemas.Count];
			int i = 0;
			foreach (INtdsSchema schema in schemas)
			{
				// Lower-casing before hashing makes DNs that differ only in case yield the same
				// component.
				string hashCode = new Daldalio.Adaxes.Ldap.DN(schema.DistinguishedName.
					ToLower(System.Globalization.CultureInfo.InvariantCulture)).
					GetHashCode().
					ToString("X", System.Globalization.CultureInfo.InvariantCulture);
				distinguishedNames[i++] = "cn=" + hashCode;
			}
			// For two sources the result looks like "cn=1A2B+cn=3C4D,cn=composite,cn=schema".
			return string.Join("+", distinguishedNames) + ",cn=composite,cn=schema";
		}

		private static IDictionary<string, ObjectClassExtentionInfo> objectClassExtensions;
		private static int objectclassExtensionsHash = 0x5D314601;

		/// <summary>
		/// Injects configured object class extensions into schema initialization pipeline.
		/// </summary>
		internal static void InjectObjectclassExtensions(IDictionary<string, ObjectClassExtentionInfo> objectClassExtensions)
		{
			// This replaces the static configuration for all composite schemas built afterwards.
			CompositeSchema.objectClassExtensions = objectClassExtensions;

			// Include extension info ino schema 
			// for exernal assemblies memory schema cache invalidation
			foreach (var pair in objectClassExtensions)
			{
				// The hash is XORed onto its current value, so each call accumulates on top of
				// earlier ones; injecting the same set twice cancels its contribution.
				objectclassExtensionsHash ^= StringComparer.OrdinalIgnoreCase.GetHashCode(pair.Key);
				if (pair.Value.ExtendingClass != null)
					objectclassExtensionsHash ^= StringComparer.OrdinalIgnoreCase.GetHashCode(pair.Value.ExtendingClass);
				foreach (string value in pair.Value.AuxilaryObjectClasses)
					objectclassExtensionsHash ^= StringComparer.OrdinalIgnoreCase.GetHashCode(value);
			}
		}
		#endregion
    }
}
