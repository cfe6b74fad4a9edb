/*
 * Answers schema questions about a directory service by reading its schema and turning attribute
 * and class definitions into DirectorySchemaProperty and DirectorySchemaObjectType values.
 * Property metadata is rebuilt on every request. Object types and per-language friendly-name
 * tables live in a cache that the provider hands out per service id, and every access to that
 * cache locks on the cache object itself. ResetCacheIfExpired compares a stamp with the one held
 * by the cache and clears both collections when they differ. The stamp is built from the schema
 * modify time, the friendly-names change number and a constant. Display names come first from
 * friendly names for the current culture's language, then from the default language, then from the
 * schema's admin display name or raw name, normalized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using IAdaxesService = Daldalio.Adaxes.Web.Core.Common.IAdaxesService;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.Schema
{
	[ServiceRegistration(typeof(IDirectorySchema))]
	public class DirectorySchema : IDirectorySchema
	{
		/// <summary>
		/// Shared cache for this service id. Reads and writes of ObjectTypes,
		/// AttributeFriendlyNames and UsnChanged all happen inside lock(this.cache), so other
		/// instances holding the same cache are serialized with this one.
		/// </summary>
		private DirectorySchemaCache cache;
		private IAdaxesService service;
		private IAttributeFriendlyNamesProvider friendlyNamesProvider;

		/// <summary>
		/// XORed into every stamp from CalculateUsnChanged. A different value gives a different
		/// stamp, so caches stamped with another value are cleared by the next ResetCacheIfExpired.
		/// </summary>
		private const int version = 12;
		/// <summary>
		/// Three-letter ISO language code used when the current culture's language has no
		/// friendly-names table.
		/// </summary>
		private const string defaultLanguage = "eng";

		public DirectorySchema(
			IDirectorySchemaCacheProvider cacheProvider,
			IAdaxesService service,
			Func<IAdmService, IAttributeFriendlyNamesProvider> friendlyNamesProviderCreator)
		{
			if (cacheProvider == null)
			{
				throw new ArgumentNullException("cacheProvider");
			}

			if (service == null)
			{
				throw new ArgumentNullException("service");
			}

			if (friendlyNamesProviderCreator == null)
			{
				throw new ArgumentNullException("friendlyNamesProviderCreator");
			}

			this.service = service;
			// Casting the service to IRawAdapteeProvider throws InvalidCastException if the
			// service does not implement it. This field must be set before the cache is requested,
			// because CalculateUsnChanged reads it and the provider may invoke that delegate.
			this.friendlyNamesProvider = friendlyNamesProviderCreator(((IRawAdapteeProvider<IAdmService>)this.service).Adaptee);

			// The stamp function is passed as a delegate, so the cache provider can compute the
			// current stamp for this service whenever it needs one.
			this.cache = cacheProvider.GetCache(service.Id, CalculateUsnChanged);
		}

		/// <summary>
		/// Unknown names map to Unknown instead of throwing. The null-or-empty check inside
		/// GetProperty is not caught here, so an empty name still fails.
		/// </summary>
		public DirectoryPropertyType GetPropertyType(string propertyName)
		{
			try
			{
				return GetProperty(propertyName).PropertyType;
			}
			catch (UnknownSchemaObjectException)
			{
				return DirectoryPropertyType.Unknown;
			}
		}

		public DirectorySchemaProperty GetProperty(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			// No caching: the property is rebuilt from the schema on each call.
			return CreateProperty(propertyName);
		}

		public DirectorySchemaProperty GetProperty(Guid propertyId)
		{
			// TryGetAttributeType returns null for an unknown id, and that case becomes
			// UnknownSchemaObjectException.
			var admProperty = GetServiceSchema().TryGetAttributeType(propertyId);
			if (admProperty == null)
			{
				throw new UnknownSchemaObjectException(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorPropertyNotExistTemplate, propertyId));
			}

			return CreateProperty(admProperty);
		}

		public DirectorySchemaProperty[] GetProperties(string[] propertyNames)
		{
			if (propertyNames == null)
			{
				throw new ArgumentNullException("propertyNames");
			}

			// The result keeps the positions of the input. Names the schema does not know leave
			// null at their index, so ["cn","bogus","mail"] yields [cn, null, mail].
			var properties = new DirectorySchemaProperty[propertyNames.Length];

			for (var c = 0; c < propertyNames.Length; c++)
			{
				var propertyName = propertyNames[c];

				DirectorySchemaProperty property;
				try
				{
					property = CreateProperty(propertyName);
				}
				catch (UnknownSchemaObjectException)
				{
					continue;
				}

				properties[c] = property;
			}

			return properties;
		}

		public DirectorySchemaProperty[] GetAllProperties()
		{
			var admProperties = GetServiceSchema().AttributeTypes;

			// Sized from Count and filled in enumeration order, one entry per attribute type in
			// the schema.
			var directoryProperties = new DirectorySchemaProperty[admProperties.Count];
			var i = 0;
			foreach (var admProperty in admProperties)
			{
				var directoryProperty = CreateProperty(admProperty);
				directoryProperties[i] = directoryProperty;
				++i;
			}

			return directoryProperties;
		}

		public string GetPropertyDisplayName(string propertyName, string objectTypeName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

			// Three-step fallback. First the friendly name for this property and object type. Then
			// the schema-derived DisplayName, which checks the friendly name without an object
			// type, then AdminDisplayName, then the name. Last, the normalized raw name for names
			// missing from the schema, so an unknown "adm-foo" becomes "Foo".
			var displayName = GetPropertyFriendlyName(propertyName, objectTypeName);
			if (!string.IsNullOrEmpty(displayName))
			{
				return displayName;
			}

			try
			{
				return GetProperty(propertyName).DisplayName;
			}
			catch (UnknownSchemaObjectException)
			{
			}

			return NormalizeDisplayName(propertyName);
		}

		public string GetPropertyDisplayName(DirectorySchemaProperty property, string objectTypeName)
		{
			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			// Skips the schema lookup and falls back to the DisplayName already computed when the
			// property was created.
			var displayName = GetPropertyFriendlyName(property.Name, objectTypeName);
			if (!string.IsNullOrEmpty(displayName))
			{
				return displayName;
			}

			return property.DisplayName;
		}

		public DirectorySchemaObjectType GetObjectType(string objectTypeName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectTypeName, "objectTypeName");

			// The miss path builds the type outside the lock. Two racing threads may both build
			// one, but EnsureObjectTypeInCache hands both the instance that was stored first.
			var type = TryGetObjectTypeFromCache(objectTypeName);
			if (type != null)
			{
				return type;
			}

			type = CreateObjectType(objectTypeName);
			return EnsureObjectTypeInCache(type);
		}

		public DirectorySchemaObjectType GetObjectType(Guid objectTypeId)
		{
			var admType = GetServiceSchema().TryGetObjectClass(objectTypeId);
			if (admType == null)
			{
				throw new UnknownSchemaObjectException(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorTypeNotSupportedTemplate, objectTypeId));
			}

			// The cache is keyed by name, so the id is first resolved to its schema class name.
			var type = TryGetObjectTypeFromCache(admType.Name);
			if (type != null)
			{
				return type;
			}

			type = CreateObjectType(admType);
			return EnsureObjectTypeInCache(type);
		}

		public DirectorySchemaObjectType[] GetObjectTypes(string[] objectTypeNames)
		{
			if (objectTypeNames == null)
			{
				throw new ArgumentNullException("objectTypeNames");
			}

			var objectTypes = new DirectorySchemaObjectType[objectTypeNames.Length];

			// The whole loop runs under one lock, so types missing from the cache are built while
			// the lock is held. Unknown names are neither cached nor filled in; they stay null at
			// their index.
			lock (this.cache)
			{
				for (var i = 0; i < objectTypeNames.Length; ++i)
				{
					var objectTypeName = objectTypeNames[i];

					DirectorySchemaObjectType objectType;
					if (!this.cache.ObjectTypes.TryGetValue(objectTypeName, out objectType))
					{
						try
						{
							objectType = CreateObjectType(objectTypeName);
						}
						catch (UnknownSchemaObjectException)
						{
							continue;
						}

						// Keyed by the name as it was passed in, whereas EnsureObjectTypeInCache
						// keys by the created type's Name.
						this.cache.ObjectTypes.Add(objectTypeName, objectType);
					}

					objectTypes[i] = objectType;
				}
			}

			return objectTypes;
		}

		public DirectorySchemaObjectType[] GetAllObjectTypes()
		{
			var admTypes = GetServiceSchema().ObjectClasses;
			var objectTypes = new DirectorySchemaObjectType[admTypes.Count];

			// Builds and caches every class the cache lacks. The result order follows the schema's
			// ObjectClasses enumeration.
			lock (this.cache)
			{
				var i = 0;
				foreach (var admType in admTypes)
				{
					DirectorySchemaObjectType objectType;

					if (!cache.ObjectTypes.TryGetValue(admType.Name, out objectType))
					{
						objectType = CreateObjectType(admType);
						cache.ObjectTypes.Add(objectType.Name, objectType);
					}

					objectTypes[i] = objectType;
					++i;
				}
			}

			return objectTypes;
		}

		/// <summary>
		/// Returns true as soon as any name is in the forced-leaf list or resolves to classes that
		/// IsLeafClass accepts. Names with no schema class are skipped, and an empty array gives
		/// false.
		/// </summary>
		public bool HasLeaf(string[] objectTypes)
		{
			if (objectTypes == null)
			{
				throw new ArgumentNullException("objectTypes");
			}

			var serviceSchema = GetServiceSchema();
			foreach (var objectTypeName in objectTypes)
			{
				if (ForceTreatAsLeaf(objectTypeName))
				{
					return true;
				}

				var types = serviceSchema.GetObjectClassesByName(objectTypeName);
				if (types.Count > 0 &&
					NtdsObjectClass.IsLeafClass(types))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A null input gives an empty array. Each name yields the inferiors common to every class
		/// matching it, and the results for all names are united without regard to case. For
		/// example, if A's classes allow {user, group} and {user}, and B allows {contact}, the
		/// result is user and contact in no defined order.
		/// </summary>
		public string[] GetPossibleInferiors(string[] objectTypes)
		{
			var inferiors = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			var serviceSchema = GetServiceSchema();
			if (objectTypes != null)
			{
				foreach (var objectTypeName in objectTypes)
				{
					var classes = serviceSchema.GetObjectClassesByName(objectTypeName);
					if (classes.Count > 0)
					{
						var classInferiors = classes[0].PossibleInferiors;
						var typeInferiors = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
						foreach (var inferior in classInferiors)
						{
							typeInferiors.Add(inferior.CommonName);
						}

						// The loop includes classes[0] again. Intersecting its set with itself
						// leaves the set unchanged.
						foreach (var admClass in classes)
						{
							classInferiors = admClass.PossibleInferiors;
							typeInferiors.IntersectWith(classInferiors.Select(x => x.CommonName));
						}

						inferiors.UnionWith(typeInferiors);
					}
				}
			}

			return inferiors.ToArray();
		}

		public long ResetCacheIfExpired()
		{
			// Computed outside the lock because it calls into the service. Only the compare and
			// the clear need the lock.
			var usnChanged = CalculateUsnChanged();

			lock (this.cache)
			{
				if (this.cache.UsnChanged != usnChanged)
				{
					this.cache.ObjectTypes.Clear();
					this.cache.AttributeFriendlyNames.Clear();
					// The language tables are cleared together with the object types, so a change
					// in friendly names also drops cached types.
					this.cache.UsnChanged = usnChanged;
				}
			}

			// The hash of the language name is mixed in, so the returned value changes with the
			// schema, the friendly names, the version or the current culture's language.
			return usnChanged ^ StringComparer.OrdinalIgnoreCase.GetHashCode(GetPreferredLanguage());
		}

		private DirectorySchemaProperty CreateProperty(string propertyName)
		{
			var admProperties = GetServiceSchema().GetAttributeTypesByName(propertyName);
			if (admProperties.Count == 0)
			{
				throw new UnknownSchemaObjectException(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorPropertyNotExistTemplate, propertyName));
			}

			// When several schema attributes match the name, the first one is used.
			return CreateProperty(admProperties[0]);
		}

		private DirectorySchemaProperty CreateProperty(NtdsAttributeType admProperty)
		{
			var name = admProperty.Name;
			var displayName = GetPropertyDisplayName(admProperty);
			var propertyType = GetPropertyType(admProperty);
			var options = GetPropertyOptions(admProperty);

			// Both bounds are nullable and passed through unchanged.
			int? rangeLower = admProperty.RangeLower;
			int? rangeUpper = admProperty.RangeUpper;

			return new DirectorySchemaProperty(name, displayName, propertyType, options, rangeLower, rangeUpper);
		}

		private string GetPropertyDisplayName(NtdsAttributeType admProperty)
		{
			// Looks up the friendly name with no object type, which is the value used for the
			// property's general display name.
			var friendlyName = GetPropertyFriendlyName(admProperty.Name, null);
			if (!string.IsNullOrEmpty(friendlyName))
			{
				return friendlyName;
			}

			var displayName = admProperty.AdminDisplayName;
			if (string.IsNullOrEmpty(displayName))
			{
				displayName = admProperty.Name;
			}

			return NormalizeDisplayName(displayName);
		}

		/// <summary>
		/// Precedence: the explicit name table, then shape detection, then the syntax table, then
		/// Unknown. For example, objectGuid comes from the name table, an unlisted 16-to-16-byte
		/// octet string is detected as Guid, and any other octet string maps to OctetString.
		/// </summary>
		private static DirectoryPropertyType GetPropertyType(NtdsAttributeType admProperty)
		{
			DirectoryPropertyType result;
			if (propertyNameMap.TryGetValue(admProperty.Name, out result))
			{
				return result;
			}

			if (DetectPropertyType(admProperty, out result))
			{
				return result;
			}

			if (propertyTypeMap.TryGetValue(admProperty.NtdsAttributeSyntax.NtdsSyntax, out result))
			{
				return result;
			}

			return DirectoryPropertyType.Unknown;
		}

		private static DirectorySchemaPropertyOptions GetPropertyOptions(NtdsAttributeType admProperty)
		{
			var options = DirectorySchemaPropertyOptions.None;
			// Description is reported single-valued even when the schema marks it multi-valued.
			if (admProperty.IsMultiValued &&
				!forcedSingleValuedProperties.Contains(admProperty.Name))
			{
				options |= DirectorySchemaPropertyOptions.MultiValued;
			}

			if (NtdsSchemaQuery.AdaxesCustomAttributes.Contains(admProperty.Name))
			{
				options |= DirectorySchemaPropertyOptions.IsAdaxesCustom;
			}

			// Constructed attributes and Adaxes' calculated attributes are always Read-only.
			var isCalculated = NtdsSchemaQuery.AdaxesCalculatedAttributes.Contains(admProperty.Name);

			// Read-only comes from three sources: system-only attributes, calculated attributes
			// and attributes with the Constructed system flag.
			var isReadOnly = admProperty.IsSystemOnly ||
				isCalculated ||
				((admProperty.SystemFlags & NtdsSystemFlags.Constructed) != 0);

			// A forced read-write name clears a read-only result, and a forced read-only name sets
			// it on an otherwise writable property; a property that is not read-only can be written.
			if (!((isReadOnly && !forcedReadWriteProperties.Contains(admProperty.Name)) ||
				(!isReadOnly && forcedReadOnlyProperties.Contains(admProperty.Name))))
			{
				options |= DirectorySchemaPropertyOptions.CanWrite;
			}

			if (NtdsSchemaQuery.DefaultUiAttributes.Contains(admProperty.Name))
			{
				options |= DirectorySchemaPropertyOptions.VisibleByDefault;
			}

			// Every name not in the exclusion table can be shown as a column.
			if (!propertiesCanNotBeColumns.Contains(admProperty.Name))
			{
				options |= DirectorySchemaPropertyOptions.CanBeColumn;
			}

			// Constructed attributes cannot be searched on unless they are in the allow list. For
			// example, createTimeStamp is constructed but listed, so it stays searchable.
			if ((admProperty.SystemFlags & NtdsSystemFlags.Constructed) != 0
				&& !constructedPropertiesCanBeUsedInSearchCriteria.Contains(admProperty.Name))
			{
				options |= DirectorySchemaPropertyOptions.CanNotBeUsedInSearchCriteria;
			}

			return options;
		}

		#region Object Types

		/// <summary>
		/// Returns null on a miss; callers treat null as "build it".
		/// </summary>
		private DirectorySchemaObjectType TryGetObjectTypeFromCache(string objectTypeName)
		{
			lock (this.cache)
			{
				DirectorySchemaObjectType objectType;
				if (this.cache.ObjectTypes.TryGetValue(objectTypeName, out objectType))
				{
					return objectType;
				}
			}

			return null;
		}

		/// <summary>
		/// If another thread stored a type under the same name first, that instance is returned and
		/// the argument is discarded, so every caller sees the one cached instance.
		/// </summary>
		private DirectorySchemaObjectType EnsureObjectTypeInCache(DirectorySchemaObjectType objectType)
		{
			lock (this.cache)
			{
				DirectorySchemaObjectType existingObjectType;
				if (this.cache.ObjectTypes.TryGetValue(objectType.Name, out existingObjectType))
				{
					return existingObjectType;
				}

				this.cache.ObjectTypes.Add(objectType.Name, objectType);
				return objectType;
			}
		}

		private DirectorySchemaObjectType CreateObjectType(string objectTypeName)
		{
			var admObjectTypes = this.GetServiceSchema().GetObjectClassesByName(objectTypeName);
			if (admObjectTypes.Count == 0)
			{
				throw new UnknownSchemaObjectException(
					string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorTypeNotSupportedTemplate, objectTypeName));
			}

			// Same first-match rule as properties.
			return CreateObjectType(admObjectTypes[0]);
		}

		private DirectorySchemaObjectType CreateObjectType(NtdsObjectClass admObjectType)
		{
			var name = admObjectType.Name;
			var displayName = GetObjectClassDisplayName(admObjectType);
			var identifier = admObjectType.ObjectIdentifier;
			
			var relativeNamingPropertyName = admObjectType.RdnAttribute.Name;

			// Any kind other than Structural or Auxiliary is reported as Abstract.
			var kind = DirectorySchemaObjectTypeKind.Abstract;
			if (admObjectType.Kind == ObjectClassKind.Structural)
			{
				kind = DirectorySchemaObjectTypeKind.Structural;
			}
			else if (admObjectType.Kind == ObjectClassKind.Auxiliary)
			{
				kind = DirectorySchemaObjectTypeKind.Auxiliary;
			}

			var mandatoryPropertyNames = this.CreatePropertyNamesSet(
				admObjectType, SchemaAttributesQueryOptions.GetRequiredAttributes);
			var optionalPropertyNames = this.CreatePropertyNamesSet(
				admObjectType, SchemaAttributesQueryOptions.GetEverything);
			// Removing the required names makes the two sets disjoint. For example, required
			// {objectClass, cn} and everything {objectClass, cn, description} give optional
			// {description}.
			optionalPropertyNames.ExceptWith(mandatoryPropertyNames);

			ReadOnlyCollection<NtdsObjectClass> admPossibleSuperiors = admObjectType.PossibleSuperiors;
			// Superiors are stored by class name and compared without regard to case.
			var possibleSuperiors = new HashSet<string>(admPossibleSuperiors.Count, StringComparer.OrdinalIgnoreCase);
			foreach (var admClass in admPossibleSuperiors)
			{
				possibleSuperiors.Add(admClass.Name);
			}

			return new DirectorySchemaObjectType(
				name, displayName, identifier, relativeNamingPropertyName, kind,
				mandatoryPropertyNames, optionalPropertyNames, possibleSuperiors);
		}

		private HashSet<string> CreatePropertyNamesSet(NtdsObjectClass admObjectType, SchemaAttributesQueryOptions queryOptions)
		{
			// A new query object is made over the current schema for every call; nothing here is
			// cached.
			var query = new NtdsSchemaQuery(this.GetServiceSchema());
			var admAttributes = query.GetAttributes(admObjectType.ObjectIdentifier, queryOptions);

			var set = new HashSet<string>(admAttributes.Length, StringComparer.OrdinalIgnoreCase);
			foreach (var admAttribute in admAttributes)
			{
				set.Add(admAttribute.Name);
			}

			return set;
		}

		private static string GetObjectClassDisplayName(NtdsObjectClass admClass)
		{
			string displayName;
			// Names from the fixed table are returned as written, without NormalizeDisplayName.
			if (specificObjectClassDisplayNames.TryGetValue(admClass.Name, out displayName))
			{
				return displayName;
			}
			
			displayName = admClass.AdminDisplayName;
			if (string.IsNullOrEmpty(displayName))
			{
				displayName = admClass.Name;
			}

			return NormalizeDisplayName(displayName);
		}

		#endregion

		/// <summary>
		/// Strips a leading "adm-" only when something follows it, then upper-cases the first
		/// character using the current culture. For example, "adm-businessUnit" becomes
		/// "BusinessUnit", while "adm-" alone becomes "Adm-". Null or empty input gives an empty
		/// string.
		/// </summary>
		private static string NormalizeDisplayName(string displayName)
		{
			if (string.IsNullOrEmpty(displayName))
			{
				return string.Empty;
			}

			string result;
			const string admPrefix = "adm-";
			if (displayName.StartsWith(admPrefix, StringComparison.OrdinalIgnoreCase) &&
				displayName.Length > admPrefix.Length)
			{
				result = displayName.Substring(admPrefix.Length);
			}
			else
			{
				result = displayName;
			}

			if (char.IsUpper(result[0]))
			{
				return result;
			}
			
			var chars = result.ToCharArray();
			chars[0] = char.ToUpper(chars[0], System.Globalization.CultureInfo.CurrentCulture);
			return new string(chars);
		}

		private INtdsServiceSchema GetServiceSchema()
		{
			// Throws InvalidCastException if the service's Schema is not an INtdsServiceSchema.
			return (INtdsServiceSchema)this.service.Schema;
		}

		private long CalculateUsnChanged()
		{
			// XOR of the schema modify time as a file time, the provider's change number and
			// version. It is read live on each call, so any of the three changing alters the
			// stamp.
			return GetServiceSchema().ModifyTimestamp.ToFileTime() ^
				this.friendlyNamesProvider.GetUsnChanged() ^
				version;
		}

		private string GetPropertyFriendlyName(string propertyName, string objectType)
		{
			// objectType may be null, which the private display-name path uses for a
			// type-independent friendly name.
			return this.GetFriendlyNamesCacheItem().GetFriendlyName(propertyName, objectType);
		}

		/// <summary>
		/// Returns the current language's table when one is cached and not null. With no entry yet,
		/// the table is loaded outside the lock and stored. A stored null marks a language that has
		/// no table. Whenever the language has no usable table, the default-language table is
		/// returned, loaded and stored on first use. Concurrent callers may load the same table
		/// twice; the last write wins.
		/// </summary>
		private DirectorySchemaAttributeFriendlyNamesCache GetFriendlyNamesCacheItem()
		{
			var preferredLanguage = GetPreferredLanguage();

			bool gotItem;
			DirectorySchemaAttributeFriendlyNamesCache item;

			lock (this.cache)
			{
				gotItem = this.cache.AttributeFriendlyNames.TryGetValue(preferredLanguage, out item);

				if (gotItem)
				{
					if (item != null)
					{
						return item;
					}
				}
			}

			if (!gotItem)
			{
				// By default new DirectorySchemaAttributeFriendlyNamesCache is created
				// inside lock, so it is not null only if Language resource in Adaxes 
				// Core Service changed after last ResetCacheIfExpired() call.
				// To avoid this problem and decrease lock time new DirectorySchemaAttributeFriendlyNamesCache
				// is created here.

				var propertyNames = this.friendlyNamesProvider.GetAttributeFriendlyNames(preferredLanguage);
				if (propertyNames != null)
				{
					item = new DirectorySchemaAttributeFriendlyNamesCache(preferredLanguage, propertyNames);
				}

				lock (this.cache)
				{
					// Storing null here makes later calls see an entry and go straight to the
					// default-language fallback until the cache is cleared.
					this.cache.AttributeFriendlyNames[preferredLanguage] = item;
				}
				
				if (item != null)
				{
					return item;
				}
			}

			lock (this.cache)
			{
				if (this.cache.AttributeFriendlyNames.TryGetValue(defaultLanguage, out item) && item != null)
				{
					return item;
				}
			}

			// The default table is never null: a null result from the provider becomes an empty
			// table, so lookups still run and find nothing.
			item = new DirectorySchemaAttributeFriendlyNamesCache(
				defaultLanguage, this.friendlyNamesProvider.GetAttributeFriendlyNames(defaultLanguage) ?? new AttributeFriendlyNames[0]);

			lock (this.cache)
			{
				this.cache.AttributeFriendlyNames[defaultLanguage] = item;
			}

			return item;
		}

		private static string GetPreferredLanguage()
		{
			// Gives codes such as "eng" for English cultures, the same form as defaultLanguage.
			return System.Globalization.CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;
		}

		private static bool ForceTreatAsLeaf(string objectType)
		{
			// BusinessUnit does not currently have permission to create subobjects
			// and group can not have subobjects at all.
			return new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				"user", "inetOrgPerson", "computer", "contact", "group", "adm-BusinessUnit"
			}.Contains(objectType);
		}

		#region Maps

		/// <summary>
		/// Several syntaxes share a type; for example, DirectoryString, PrintableString and
		/// ObjectIdentifier all map to CaseIgnoreString.
		/// </summary>
		private static Dictionary<NtdsSyntax, DirectoryPropertyType> CreatePropertyTypeMap()
		{
			return new Dictionary<NtdsSyntax, DirectoryPropertyType>
			{
				{ NtdsSyntax.Boolean, DirectoryPropertyType.Boolean },
				{ NtdsSyntax.CaseExactString, DirectoryPropertyType.CaseExactString },
				{ NtdsSyntax.CaseIgnoreString, DirectoryPropertyType.CaseIgnoreString },
				{ NtdsSyntax.DirectoryString, DirectoryPropertyType.CaseIgnoreString },
				{ NtdsSyntax.DistinguishedName, DirectoryPropertyType.DnString },
				{ NtdsSyntax.ORName, DirectoryPropertyType.DnString },
				{ NtdsSyntax.GeneralizedTime, DirectoryPropertyType.UtcTime },
				{ NtdsSyntax.UniversalCoordinatedTime, DirectoryPropertyType.UtcTime },
				{ NtdsSyntax.PrintableString, DirectoryPropertyType.CaseIgnoreString },
				{ NtdsSyntax.Integer, DirectoryPropertyType.Integer },
				{ NtdsSyntax.Enumeration, DirectoryPropertyType.Integer },
				{ NtdsSyntax.SecurityIdentifier, DirectoryPropertyType.Sid },
				{ NtdsSyntax.NumericString, DirectoryPropertyType.NumericString },
				{ NtdsSyntax.OctetString, DirectoryPropertyType.OctetString },
				{ NtdsSyntax.ReplicaLink, DirectoryPropertyType.OctetString },
				{ NtdsSyntax.PresentationAddress, DirectoryPropertyType.OctetString },
				{ NtdsSyntax.AccessPointDistinguishedName, DirectoryPropertyType.OctetString },
				{ NtdsSyntax.ObjectIdentifier, DirectoryPropertyType.CaseIgnoreString },
				{ NtdsSyntax.DistinguishedNameWithString, DirectoryPropertyType.CaseIgnoreString },
				{ NtdsSyntax.IA5String, DirectoryPropertyType.PrintableString },
				{ NtdsSyntax.LargeInteger, DirectoryPropertyType.LargeInteger },
				{ NtdsSyntax.DistinguishedNameWithBinary, DirectoryPropertyType.DnWithBinary },
				{ NtdsSyntax.SecurityDescriptor, DirectoryPropertyType.SecurityDescriptor },
			};
		}

		private static Dictionary<string, DirectoryPropertyType> CreatePropertyNameMap()
		{
			// Corect property type can be detected by Adaxes only in case when property syntax
			// is used for only one property type. E.g. property with Unicode syntax can be
			// user's name and description, so advanced Adaxes recognition rules are required.
			// In any other case such properties must be listed here explicitly.
			var map = new Dictionary<string, DirectoryPropertyType>(StringComparer.OrdinalIgnoreCase);

			// Timestamp names are added first. AddPropertyType keeps the first entry for a name,
			// so a later explicit entry for the same name would be ignored.
			foreach (var name in AttributeNames.TimestampAttributes)
			{
				AddPropertyType(map, name, DirectoryPropertyType.Timestamp);
			}

			// Records host-encrypted unicodePwd property as a write-only property.
			AddPropertyType(map, "unicodePwd", DirectoryPropertyType.SecuritySensitive);

			AddPropertyType(map, "distinguishedName", DirectoryPropertyType.CaseIgnoreString);
			AddPropertyType(map, "userParameters", DirectoryPropertyType.UserParameters);
			AddPropertyType(map, "logonHours", DirectoryPropertyType.LogonHours);

			AddPropertyType(map, "adm-ManagedObjectsGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "adm-ApprovalRequestorGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "adm-ProcessedByGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "adm-TargetObjectGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "adm-TargetObjectParentGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "adm-BusinessUnitMembersGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "objectGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "parentGUID", DirectoryPropertyType.Guid);
			AddPropertyType(map, "schemaIDGUID", DirectoryPropertyType.Guid);
			AddPropertyType(map, "attributeSecurityGUID", DirectoryPropertyType.Guid);
			AddPropertyType(map, "netbootGUID", DirectoryPropertyType.Guid);
			AddPropertyType(map, "siteGUID", DirectoryPropertyType.Guid);
			AddPropertyType(map, "siteFolderGUID", DirectoryPropertyType.Guid);
			AddPropertyType(map, "msExchArchiveGUID", DirectoryPropertyType.Guid);
			AddPropertyType(map, "msExchDisabledArchiveGUID", DirectoryPropertyType.Guid);
			AddPropertyType(map, "mS-DS-ConsistencyGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "msExchOnPremiseObjectGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "msExchOnPremisesOrganizationGuid", DirectoryPropertyType.Guid);
			AddPropertyType(map, "msExchEdgeSyncSourceGuid", DirectoryPropertyType.Guid);

			AddPropertyType(map, "objectSid", DirectoryPropertyType.Sid);
			AddPropertyType(map, "adm-UserOrGroupThatCanJoinComputerToDomain", DirectoryPropertyType.Sid);
			AddPropertyType(map, "msExchMasterAccountSid", DirectoryPropertyType.Sid);
			AddPropertyType(map, "tokenGroups", DirectoryPropertyType.Sid);
			AddPropertyType(map, "tokenGroupsGlobalAndUniversal", DirectoryPropertyType.Sid);
			AddPropertyType(map, "tokenGroupsNoGCAcceptable", DirectoryPropertyType.Sid);
			AddPropertyType(map, "SIDHistory", DirectoryPropertyType.Sid);
			AddPropertyType(map, "mS-DS-CreatorSID", DirectoryPropertyType.Sid);
			AddPropertyType(map, "msExchForeignGroupSID", DirectoryPropertyType.Sid);
			AddPropertyType(map, "msExchImmutableSid", DirectoryPropertyType.Sid);
			AddPropertyType(map, "msExchPreviousAccountSid", DirectoryPropertyType.Sid);

			AddPropertyType(map, "photo", DirectoryPropertyType.Image);
			AddPropertyType(map, "jpegPhoto", DirectoryPropertyType.Image);
			AddPropertyType(map, "thumbnailPhoto", DirectoryPropertyType.Image);
			AddPropertyType(map, "thumbnailLogo", DirectoryPropertyType.Image);

			return map;
		}

		/// <summary>
		/// Only the GUID shape is detected. Every other syntax falls through to the syntax table.
		/// </summary>
		private static bool DetectPropertyType(NtdsAttributeType admProperty, out DirectoryPropertyType type)
		{
			if (IsGuidPropertyType(admProperty))
			{
				type = DirectoryPropertyType.Guid;
				return true;
			}

			type = DirectoryPropertyType.Unknown;
			return false;
		}

		private static bool IsGuidPropertyType(NtdsAttributeType admProperty)
		{
			// Matches octet strings whose lower and upper bounds are both exactly 0x10 (16), the
			// size of a GUID.
			return admProperty.NtdsAttributeSyntax.NtdsSyntax == NtdsSyntax.OctetString &&
				admProperty.RangeLower == 0x10 &&
				admProperty.RangeUpper == 0x10;
		}

		private static void AddPropertyType(
			Dictionary<string, DirectoryPropertyType> map, string propertyName, DirectoryPropertyType propertyType)
		{
			try
			{
				// Dictionary.Add throws ArgumentException on a duplicate key and
				// ArgumentNullException, a subclass, on a null key. Both are swallowed, so the
				// first entry for a name wins.
				map.Add(propertyName, propertyType);
			}
			catch (ArgumentException) { }
		}

		#endregion

		/// <summary>
		/// Properties reported single-valued regardless of the schema.
		/// </summary>
		private static HashSet<string> forcedSingleValuedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"description"
		};

		/// <summary>
		/// Properties reported read-only even when the schema would let them be written.
		/// </summary>
		private static HashSet<string> forcedReadOnlyProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"lastLogon",
			"lastLogoff",
			"logonCount",
			"isCriticalSystemObject",
			"sAMAccountType",
			"objectCategory"
		};

		/// <summary>
		/// Properties reported writable even when the schema marks them read-only.
		/// </summary>
		private static HashSet<string> forcedReadWriteProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"adm-ProtectedFromDeletion",
			// In the default schema name property is has complex system flags and doesn't support
			// update operations. However its semantics fit the read-write properties.
			"name",
			"memberOf"
		};

		/// <summary>
		/// Static initializers run in textual order at type initialization, so both maps are built
		/// once and shared by all instances.
		/// </summary>
		private static Dictionary<NtdsSyntax, DirectoryPropertyType> propertyTypeMap =
			CreatePropertyTypeMap();

		private static Dictionary<string, DirectoryPropertyType> propertyNameMap =
			CreatePropertyNameMap();

		private static Dictionary<string, string> specificObjectClassDisplayNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "organizationalUnit", "Organizational Unit" },
			// "Volume" AD type represents a shared folder
			{ "volume", "Shared Folder" },
			// "Printer" is a more common term on Adaxes UI then "Print Queue"
			{ "printQueue", "Printer" }
		};

		/// <summary>
		/// Properties never flagged CanBeColumn.
		/// </summary>
		private static readonly HashSet<string> propertiesCanNotBeColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"adm-GroupMembershipType",
			"adm-GroupMembershipLastUpdateDuration",
			"adm-GroupMembershipUpdateNow",
			"adm-GroupMembershipUpdateScheduleXml",
			"adm-GroupMembershipUpdateScheduleDescription",
			"adm-GroupMembershipUpdateRecurrenceType",
			"adm-AuthenticatorApp",
			"unicodePwd",
			"adm-Password",
			"adm-OldPassword",
			"tokenGroups",
			"tokenGroupsGlobalAndUniversal",
			"tokenGroupsNoGCAcceptable",
			"msds-tokenGroupNames",
			"msds-tokenGroupNamesGlobalAndUniversal",
			"msds-tokenGroupNamesNoGCAcceptable",
			"adm-Enabled",
			"adm-LicenseInfo",
			"adm-LastUpdateDate",
			"adm-PublicKey",
			"adm-ValueId",
			"adm-EncryptedValue",
			"adm-EncryptedValuePrior",
			"adm-EncryptedValueNew",
			"adm-EncryptionKeyId",
			"adm-AccountStatus",
		};

		/// <summary>
		/// Constructed properties that still may be used in search criteria.
		/// </summary>
		private static readonly HashSet<string> constructedPropertiesCanBeUsedInSearchCriteria = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"msDS-parentdistname",
			"createTimeStamp",
			"modifyTimeStamp"
		};
	}
}
