/*
 * Builds and serves one combined directory schema made from several NTDS schemas, and answers
 * lookups of attribute types and object classes by name, by context or by GUID. GetSchema is the
 * entry point: it reuses a copy from NtdsSchemaCache, or rebuilds it through Initialize when the
 * cached copy's timestamp hash no longer matches the input schemas. Name lookups first consult two
 * per-instance caches, keyed case-insensitively, before scanning the item set with a name
 * predicate. Context lookups then pick, from those same-named items, the one tagged with the
 * requested context. The static helpers translate interop query flags into the internal result
 * kind and query option enums.
 */
namespace Daldalio.Adaxes.Directory.GlobalSchema
{
	using System;
	using System.Collections.Generic;
    using System.Collections.ObjectModel;
	using System.IO;
	using System.Management.Automation;
	using System.Runtime.ConstrainedExecution;
	using System.Runtime.Serialization;

    using Daldalio.Adaxes.Directory.ServerInfo;
    using Daldalio.Adaxes.Interop.Adsi.Schema;
	using Daldalio.Adaxes.Utils;
	using LdapSchemaItem = Directory.ServerInfo.LdapSchemaItem;
	using Resources = Adsi.Resources.Strings;

	[Serializable]
	internal class ServiceSchema : CompositeSchema, INtdsServiceSchema
    {
        /// <summary>
        /// Caches name lookups: maps an object class name, in any letter case, to every class with
        /// that name, including empty results for names that match nothing.
        /// </summary>
        private readonly Dictionary<string, ReadOnlyCollection<NtdsObjectClass>> classesCache = new Dictionary<string, ReadOnlyCollection<NtdsObjectClass>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Same as classesCache, but for attribute types; each dictionary is locked on itself only
        /// while it is read or written.
        /// </summary>
        private readonly Dictionary<string, ReadOnlyCollection<NtdsAttributeType>> attributesCache = new Dictionary<string, ReadOnlyCollection<NtdsAttributeType>>(StringComparer.OrdinalIgnoreCase);

		internal ServiceSchema()
		{
		}

		protected ServiceSchema(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#region INtdsServiceSchema Members

		/// <summary>
		/// Returns every attribute type whose Name equals attributeName ignoring case. Several can
		/// match, for example when schemas from different contexts define the same name, which is
		/// why callers such as LookupAttributeType narrow the result by context.
		/// </summary>
		public ReadOnlyCollection<NtdsAttributeType> GetAttributeTypesByName(string attributeName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");

			ReadOnlyCollection<NtdsAttributeType> result;

			lock (attributesCache)
			{
				// A hit returns the stored collection, which may be empty; misses are not
				// negative-cached separately, since an empty result is stored like any other.
				if (attributesCache.TryGetValue(attributeName, out result))
				{
					return result;
				}
			}

			// The scan runs outside the lock, so two threads may both miss and scan for the same
			// name.
			var predicate = new AttributeTypePredicate(attributeName);
			result = new ReadOnlyCollection<NtdsAttributeType>(Find(new Predicate<NtdsAttributeType>(predicate.HasName)));

			lock (attributesCache)
			{
				// The second check keeps the first stored collection when another thread added the
				// name during the scan; the losing thread still returns its own collection, which
				// has the same content.
				if (!attributesCache.ContainsKey(attributeName))
				{
					attributesCache.Add(attributeName, result);
				}
			}

			return result;
		}


		/// <summary>
		/// Same cache-then-scan pattern as GetAttributeTypesByName, using ObjectClassPredicate and
		/// classesCache.
		/// </summary>
		public ReadOnlyCollection<NtdsObjectClass> GetObjectClassesByName(string objectClassName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, "objectClassName");

			ReadOnlyCollection<NtdsObjectClass> result;

			lock (classesCache)
			{
				if (classesCache.TryGetValue(objectClassName, out result))
				{
					return result;
				}
			}

			var predicate = new ObjectClassPredicate(objectClassName);

			result = new ReadOnlyCollection<NtdsObjectClass>(Find(new Predicate<NtdsObjectClass>(predicate.HasName)));

			lock (classesCache)
			{
				if (!classesCache.ContainsKey(objectClassName))
				{
					classesCache.Add(objectClassName, result);
				}
			}

			return result;
		}


		/// <summary>
		/// Narrows same-named attribute types to the one tagged with contextName, and throws
		/// SchemaItemNotFoundException when the name is unknown or no item carries that context.
		/// </summary>
		public NtdsAttributeType LookupAttributeType(string attributeName, string contextName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");

			NtdsAttributeType result = LookupContextItem(GetAttributeTypesByName(attributeName), contextName);

			if (result == null)
			{
				throw new SchemaItemNotFoundException(ExceptionHelper.FormatMessage(Resources.ErrorSchemaItemWasNotFoundTemplate, attributeName));
			}

			return result;
		}

		public NtdsObjectClass LookupObjectClass(string objectClassName, string contextName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, "objectClassName");

			NtdsObjectClass result = LookupContextItem(GetObjectClassesByName(objectClassName), contextName);

			if (result == null)
			{
				throw new SchemaItemNotFoundException(ExceptionHelper.FormatMessage(Resources.ErrorSchemaItemWasNotFoundTemplate, objectClassName));
			}

			return result;
		}

		/// <summary>
		/// Converts the GUID to the braced form that ExtractItemName also produces for attribute
		/// types, then delegates to the string overload.
		/// </summary>
		public NtdsAttributeType TryGetAttributeType(Guid attributeGuid)
		{
			string guidString = ConvertGuidToString(attributeGuid);

			return TryGetAttributeType(guidString);
		}

		public NtdsObjectClass TryGetObjectClass(Guid objectClassGuid)
		{
			string guidString = ConvertGuidToString(objectClassGuid);

			return TryGetObjectClass(guidString);
		}
		#endregion // INtdsServiceSchema Members

		#region Publics Stuff

		/// <summary>
		/// The "B" format yields 32 hex digits in hyphenated groups enclosed in braces, and both
		/// the GUID lookups and ExtractItemName depend on this one format.
		/// </summary>
		internal static string ConvertGuidToString(Guid guid)
		{
			return guid.ToString("B");
		}


		/// <summary>
		/// Returns the cached combined schema when it is still current; otherwise it builds a new
		/// one and saves it. An empty or null collection is rejected before any cache access.
		/// </summary>
		internal static ServiceSchema GetSchema(ICollection<INtdsSchema> schemas)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(schemas, "schemas");

			NtdsContextIdentifier contextId = CreateContextIdentifier(typeof(ServiceSchema), schemas);

			NtdsSchemaCache cache = new NtdsSchemaCache();
			ServiceSchema result = (ServiceSchema)cache.Load(contextId);

			// A cached schema is stale when the hash of the input schemas' modify timestamps
			// differs from the hash it stored. Such a schema is logged, revoked and replaced
			// rather than patched.
			if (result != null && GetModifyTimestampHash(schemas) != result.ModifyTimestampHash)
			{
				LogMessageSchemaIsOutOfDate(contextId, result.ModifyTimestamp, DateTime.Now);

				cache.Revoke(contextId);
				result = null;
			}

			if (result == null)
			{
				result = new ServiceSchema();
				result.Initialize(schemas);

				// Only freshly built schemas are saved, so a current cached copy is not written
				// back.
				cache.Save(result);
			}

			return result;
		}


		#endregion // Publics Stuff

		#region Privates Stuff
		/// <summary>
		/// Must run before the instance is used or cached; it sets identity fields first and then
		/// loads items from every input schema.
		/// </summary>
		private void Initialize(ICollection<INtdsSchema> schemas)
		{
			DistinguishedName = "cn=GlobalSchema";
			ContextId = CreateContextIdentifier(typeof(ServiceSchema), schemas);
			// Local time of the build, which the out-of-date log message later reports as the
			// schema's modify time.
			ModifyTimestamp = DateTime.Now;

			InitializeItems(schemas);
		}


		/// <summary>
		/// Attribute types and object classes are named by their braced GUID string, and content
		/// rules by their OID; any other item type throws ArgumentException.
		/// </summary>
		protected override string ExtractItemName(Daldalio.Adaxes.Directory.ServerInfo.LdapSchemaItem item)
		{
			NtdsAttributeType attribute = item as NtdsAttributeType;
			if (attribute != null)
			{
				return ConvertGuidToString(attribute.Guid);
			}

			NtdsObjectClass objectClass = item as NtdsObjectClass;
			if (objectClass != null)
			{
				return ConvertGuidToString(objectClass.Guid);
			}

			LdapContentRule contentRule = item as LdapContentRule;
			if (contentRule != null)
			{
				return contentRule.ObjectIdentifier;
			}

			throw new ArgumentException(global::Daldalio.Adaxes.Adsi.Resources.ServerInfoStrings.ErrorItemNeitherAttributeTypeNorObjectClass);
		}
		#endregion //Privates Stuff

		#region Private static

		/// <summary>
		/// The predicate objects carry the requested name into a Predicate delegate; the comparison
		/// ignores case to match the cache dictionaries.
		/// </summary>
		private class ObjectClassPredicate
		{
			private string name;

			public ObjectClassPredicate(string name)
			{
				this.name = name;
			}

			public bool HasName(NtdsObjectClass oc)
			{
				return StringComparer.OrdinalIgnoreCase.Equals(oc.Name, name);
			}
		}

		private class AttributeTypePredicate
		{
			private string name;

			public AttributeTypePredicate(string name)
			{
				this.name = name;
			}

			public bool HasName(NtdsAttributeType at)
			{
				return StringComparer.OrdinalIgnoreCase.Equals(at.Name, name);
			}
		}


		/// <summary>
		/// Maps the return-format flags to a ResultKind: neither flag gives Object, the GUID flag
		/// gives Guid, and the OID flag gives Oid.
		/// </summary>
		internal static ResultKind TrnaslateResultKind(ADM_ATTRIBUTESQUERY_ENUM queryCriteria)
		{
			ResultKind result = ResultKind.Object;
			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RETURN_AS_GUID) != 0)
			{
				result = ResultKind.Guid;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RETURN_AS_OID) != 0)
			{
				// When the OID flag is set, this throws if result no longer holds ResultKind's
				// zero value, for example after the GUID flag has changed it.
				if (result != 0)
				{
					throw new ArgumentException(Daldalio.Adaxes.Adsi.Resources.ServerInfoStrings.ErrorQueryCriteriaInvalid, "queryCriteria");
				}

				result = ResultKind.Oid;
			}

			return result;
		}


		/// <summary>
		/// Converts interop query flags to SchemaAttributesQueryOptions. For example, REQUIRED with
		/// INCLUDE_SUPERIORS gives GetRequiredAttributes plus IncludeSuperiors, a modifier flag
		/// alone gives that modifier plus GetEverything, and INCLUDE_SUPERIORS alone throws.
		/// </summary>
		internal static SchemaAttributesQueryOptions TranslateQueryCriteria(ADM_ATTRIBUTESQUERY_ENUM queryCriteria)
		{
			// Return-format flags belong to TrnaslateResultKind and are cleared here, so they
			// cannot affect the "nothing left" test below.
			queryCriteria &= ~ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RETURN_AS_GUID;
			queryCriteria &= ~ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RETURN_AS_OID;

			SchemaAttributesQueryOptions result = SchemaAttributesQueryOptions.None;

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_INCLUDE_ONLY_DEFAULT_UI_ATTRIBUTES) != 0)
			{
				result |= SchemaAttributesQueryOptions.IncludeOnlyDefaultUIAttributes;
				queryCriteria &= ~ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_INCLUDE_ONLY_DEFAULT_UI_ATTRIBUTES;
			}
			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_DO_NOT_INCLUDE_ADM_ATTRIBUTES) != 0)
			{
				result |= SchemaAttributesQueryOptions.DoNotIncludeAdaxesAttributes;
				queryCriteria &= ~ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_DO_NOT_INCLUDE_ADM_ATTRIBUTES;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_INCLUDE_ADM_CUSTOM_ATTRIBUTES) != 0)
			{
				result |= SchemaAttributesQueryOptions.IncludeAdaxesCustomAttributes;
				queryCriteria &= ~ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_INCLUDE_ADM_CUSTOM_ATTRIBUTES;
			}

			// Once the three modifier flags have also been cleared, an empty remainder means no
			// selection was requested, which is read as a request for everything.
			if (queryCriteria == 0)
			{
				result |= SchemaAttributesQueryOptions.GetEverything;
				return result;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_OPTIONAL) != 0)
			{
				result |= SchemaAttributesQueryOptions.GetOptionalAttributes;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_REQUIRED) != 0)
			{
				result |= SchemaAttributesQueryOptions.GetRequiredAttributes;
			}

			// Any remaining flags without OPTIONAL or REQUIRED are invalid, even if they are
			// superior, content-rule or RDN flags.
			if ((result & (SchemaAttributesQueryOptions.GetRequiredAttributes | SchemaAttributesQueryOptions.GetOptionalAttributes)) == 0)
			{
				throw new ArgumentException(Daldalio.Adaxes.Adsi.Resources.ServerInfoStrings.ErrorQueryCriteriaInvalid, "queryCriteria");
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_INCLUDE_SUPERIORS) != 0)
			{
				result |= SchemaAttributesQueryOptions.IncludeSuperiors;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RESPECT_CONTENT_RULE) != 0)
			{
				result |= SchemaAttributesQueryOptions.RespectContentRule;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_TREAT_RDN_AS_REQUIRED) != 0)
			{
				result |= SchemaAttributesQueryOptions.TreatRdnAsRequired;
			}

			return result;
		}


		/// <summary>
		/// Returns the first item whose context extension lists the context, compared ignoring
		/// case, or null when none does; the order of items decides which match wins.
		/// </summary>
		private static T LookupContextItem<T>(ReadOnlyCollection<T> items, string context) where T : LdapSchemaItem
		{
			if (string.IsNullOrEmpty(context))
			{
				// A null or empty context falls back to the backend pseudo-forest name, so a call
				// with no context still matches items tagged with that name.
				context = BackendPseudoForestName;
			}

			foreach (T item in items)
			{
				LdapSchemaExtension contextExtension = item.FindExtension(XDaldalioAdmContextExtension);
				// Items without the context extension are skipped and never match.
				if (contextExtension != null && contextExtension.HasValue(context, StringComparer.OrdinalIgnoreCase))
				{
					return item;
				}
			}

			return default(T);
		}
		#endregion // Private static
	}
}
