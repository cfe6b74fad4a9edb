/*
 * Serves the directory schema held by the service through both the ADSI-style schema interfaces
 * and IServiceDirectorySchema, and every member reads it through GetServiceSchema. That method
 * asks the service for a schema provider, fills serviceSchema from DirectorySchemaCache on first
 * use, and once more than a minute has passed since the last check compares the provider's
 * timestamp hash with the local one, downloading and saving a new schema when they differ. Name
 * lookups fall back to GUID parsing, and attribute queries turn the ADSI query flags into query
 * options and a result kind before collecting attributes per class.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.GlobalSchema;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	internal class AdmServiceSchema : IAdmServiceSchema, IServiceDirectorySchema, IDirectorySchema
	{
		/// <summary>
		/// HRESULT raised whenever a class or attribute cannot be resolved, or does not apply to
		/// the requested context.
		/// </summary>
		private const int E_ADS_UNKNOWN_OBJECT = unchecked((int)0x80005004);
		/// <summary>
		/// Win32 code that, once passed through ComHresult.FromWin32, marks a COMException while
		/// reading the remote hash as one to tolerate by keeping the local schema.
		/// </summary>
		private const int ERROR_DS_UNAVAILABLE = 8207;

		private readonly IAdaxesService service;
		/// <summary>
		/// Stays null until the first GetServiceSchema call and is replaced whenever a sync
		/// downloads a newer schema; it is written only under syncRoot.
		/// </summary>
		private IServiceDirectorySchema serviceSchema;
		/// <summary>
		/// DateTime.MinValue makes ItsTimeToPing true, so the next schema access compares hashes
		/// with the provider.
		/// </summary>
		private DateTime lastChecked = DateTime.MinValue;
		private static readonly TimeSpan PingTimeInterval = TimeSpan.FromMinutes(1);

		private readonly object syncRoot = new object();

		public AdmServiceSchema (IAdaxesService service)
		{
			if (service == null) {
				throw new ArgumentNullException("service");
			}
			this.service = service;
		}

		public DateTime LastModificationTime => GetServiceSchema().ModifyTimestamp;

		IADsCollection IAdmServiceSchema.Syntaxes => new AdmSyntaxCollection(GetServiceSchema().Syntaxes);

		public IADsCollection Properties => new AdmPropertyCollection(GetServiceSchema());

		public IADsCollection Classes => new AdmClassCollection(GetServiceSchema());

		IADsCollection IAdmServiceSchema.MatchingRules => new AdmMatchingRuleCollection(GetServiceSchema().MatchingRules);

		public IADsCollection GetClassesByName(string objectClassName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, "objectClassName");

			var schema = GetServiceSchema();
			// Keyed by OID and holds zero or one class, so an unknown name gives an empty
			// collection instead of an exception.
			var sortParameters = new Dictionary<string, ObjectClass>(1, StringComparer.OrdinalIgnoreCase);
			var value = GetObjectClass(schema, objectClassName, suppressException: true);
			if (value != null)
			{
				sortParameters.Add(value.Oid, value);
			}

			return new AdmClassCustomCollection(schema, sortParameters);
		}

		public IADsCollection GetPropertiesByName(string propName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propName, "propName");

			var schema = GetServiceSchema();
			var types = new Dictionary<string, AttributeType>(1, StringComparer.OrdinalIgnoreCase);
			var attributeType = GetAttributeType(schema, propName, suppressException: true);
			if (attributeType != null)
			{
				types.Add(attributeType.Oid, attributeType);
			}

			return new AdmPropertyCustomCollection(schema, types);
		}

		/// <summary>
		/// Every class name must resolve or the COM unknown-object error is thrown. Each attribute
		/// is counted once per class that lists it, and with sharedOnly only counts equal to the
		/// number of names survive. Example: for user and group, an attribute listed by both
		/// reaches 2 and is kept, while one listed only by user stays at 1 and is dropped.
		/// </summary>
		public IADsCollection QueryProperties(string[] objectClassNames, int queryCriteria, bool sharedOnly)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassNames, "objectClassNames");

			var queryOptions = TranslateQueryCriteria((ADM_ATTRIBUTESQUERY_ENUM) queryCriteria);
			var resultKind = TrnaslateResultKind((ADM_ATTRIBUTESQUERY_ENUM) queryCriteria);

			var schema = GetServiceSchema();
			var queries = schema.GetQueries();
			var attributeCounts = new Dictionary<AttributeType, int>(new DirectorySchemaItemComparer<AttributeType>());
			foreach (var objectClassName in objectClassNames)
			{
				var objectClass = GetObjectClass(schema, objectClassName);
				var attributeNames = queries.CollectAttributes(objectClass.Name, queryOptions);
				foreach (var attributeName in attributeNames)
				{
					// Attribute names the schema cannot resolve are skipped without error.
					var attributeType = schema.TryGetAttributeType(attributeName);
					if (attributeType == null)
						continue;
					// A class with a nonzero DirectoryType does not pick up attributes whose
					// DirectoryType is 0.
					if (objectClass.DirectoryType != 0 && attributeType.DirectoryType == 0)
						continue;
					if (!attributeCounts.TryGetValue(attributeType, out var count))
						count = 1;
					else
						count++;
					attributeCounts[attributeType] = count;
				}
			}

			if (sharedOnly)
			{
				// Keys are gathered first and removed afterwards, because a Dictionary cannot be
				// changed while it is being enumerated.
				var removeProps = new List<AttributeType>();
				foreach (var item in attributeCounts)
				{
					if (item.Value != objectClassNames.Length)
					{
						removeProps.Add(item.Key);
					}
				}

				foreach (var removeProp in removeProps)
				{
					attributeCounts.Remove(removeProp);
				}
			}

			return AdmPropertyCollection.CreateInstance(schema, attributeCounts.Keys, resultKind);
		}

		public IADsClass LookupClass(string objectClassName, string contextName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, "objectClassName");

			var schema = GetServiceSchema();
			var objectClass = GetObjectClass(schema, objectClassName);
			// An empty contextName skips the applicability check; any other context must be one
			// the class applies to.
			if (!String.IsNullOrEmpty(contextName) && !objectClass.IsApplicableFor(contextName))
			{
				throw new ComExceptionBuilder(E_ADS_UNKNOWN_OBJECT, null).CreateException();
			}

			return new AdmClass(objectClass, schema);
		}

		public IADsProperty LookupProperty(string propName, string contextName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propName, "propName");

			var attributeType = GetAttributeType(GetServiceSchema(), propName);
			if (!String.IsNullOrEmpty(contextName) && !attributeType.IsApplicableFor(contextName))
			{
				throw new ComExceptionBuilder(E_ADS_UNKNOWN_OBJECT, null).CreateException();
			}

			return new AdmProperty(attributeType);
		}

		/// <summary>
		/// Forces the next schema access to ask the provider for its hash instead of waiting out
		/// the rest of the one-minute interval.
		/// </summary>
		public void ResetLoaderTimer()
		{
			lock (this.syncRoot)
			{
				this.lastChecked = DateTime.MinValue;
			}
		}

		public string GetInstantiatedObjectClass(string[] objectClassNames)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassNames, "objectClassNames");

			return GetServiceSchema().GetQueries().GetMainObjectClass(objectClassNames).Name;
		}

		/// <summary>
		/// Without a class name the attribute's own flags are returned. Otherwise the attribute and
		/// class flags are intersected, and each of OnPremise and AzureAD is dropped unless that
		/// forest's queries list the attribute for the class. Example: attribute OnPremise|AzureAD
		/// with class OnPremise gives OnPremise, which becomes 0 if the OnPremiseAD queries do not
		/// list the attribute.
		/// </summary>
		public DirectoryTypes GetPropertyDirectoryType(string propertyNameArg, string objectClassNameArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyNameArg, "propertyNameArg");

			var schema = GetServiceSchema();
			var attributeType = schema.GetAttributeType(propertyNameArg);
			if (String.IsNullOrEmpty(objectClassNameArg))
				return attributeType.DirectoryType;

			var objectClass = schema.GetObjectClass(objectClassNameArg);
			var types = attributeType.DirectoryType & objectClass.DirectoryType;
			if ((types & DirectoryTypes.OnPremise) != 0
				&& !schema.GetQueries("OnPremiseAD").IsInAttributes(objectClassNameArg, propertyNameArg, QueryAttributeOptions.GetEverything))
			{
				// Subtracting the flag clears it, because the check above guarantees the bit is
				// set.
				types -= DirectoryTypes.OnPremise;
			}

			if ((types & DirectoryTypes.AzureAD) != 0
				&& !schema.GetQueries("AzureAD").IsInAttributes(objectClassNameArg, propertyNameArg, QueryAttributeOptions.GetEverything))
			{
				types -= DirectoryTypes.AzureAD;
			}


			return types;
		}

		public bool IsKnownAzureADProperty(string nameArg)
		{
			return IsKnownAzureADAttribute(nameArg);
		}

		#region IServiceDirectorySchema implementation

		#region IDescriptor implementation
		public DateTime ModifyTimestamp => GetServiceSchema().ModifyTimestamp;

		public int ModifyTimestampHash => GetServiceSchema().ModifyTimestampHash;
		#endregion

		#region IDirectorySchema implementation
		public string ContextId => GetServiceSchema().ContextId;

		public IReadOnlyList<Syntax> Syntaxes => GetServiceSchema().Syntaxes;

		public IReadOnlyList<AttributeType> AttributeTypes => GetServiceSchema().AttributeTypes;

		public IReadOnlyList<ObjectClass> ObjectClasses => GetServiceSchema().ObjectClasses;

		public IReadOnlyList<ContentRule> ContentRules => GetServiceSchema().ContentRules;

		public IReadOnlyList<MatchingRule> MatchingRules => GetServiceSchema().MatchingRules;

		/// <summary>
		/// Goes through the loaded schema's TryGetAttributeType, unlike the Guid overload and the
		/// other Get methods, which call the matching Get lookup.
		/// </summary>
		public AttributeType GetAttributeType(string oidOrName)
		{
			return GetServiceSchema().TryGetAttributeType(oidOrName);
		}

		public AttributeType GetAttributeType(Guid attributeGuid)
		{
			return GetServiceSchema().GetAttributeType(attributeGuid);
		}

		public ObjectClass GetObjectClass(string oidOrName)
		{
			return GetServiceSchema().GetObjectClass(oidOrName);
		}

		public ObjectClass GetObjectClass(Guid objectClassGuid)
		{
			return GetServiceSchema().GetObjectClass(objectClassGuid);
		}

		public ContentRule GetContentRule(string oidOrName)
		{
			return GetServiceSchema().GetContentRule(oidOrName);
		}

		public Syntax GetSyntax(SyntaxType type)
		{
			return GetServiceSchema().GetSyntax(type);
		}

		public AttributeType TryGetAttributeType(string oidOrName)
		{
			return GetServiceSchema().TryGetAttributeType(oidOrName);
		}

		public AttributeType TryGetAttributeType(Guid attributeGuid)
		{
			return GetServiceSchema().TryGetAttributeType(attributeGuid);
		}

		public ObjectClass TryGetObjectClass(string oidOrName)
		{
			return GetServiceSchema().TryGetObjectClass(oidOrName);
		}

		public ObjectClass TryGetObjectClass(Guid objectClassGuid)
		{
			return GetServiceSchema().TryGetObjectClass(objectClassGuid);
		}

		public ContentRule TryGetContentRule(string oidOrName)
		{
			return GetServiceSchema().TryGetContentRule(oidOrName);
		}

		public bool ContainsObjectClass(string oidOrName)
		{
			return GetServiceSchema().ContainsObjectClass(oidOrName);
		}

		public bool ContainsAttributeType(string oidOrName)
		{
			return GetServiceSchema().ContainsAttributeType(oidOrName);
		}

		public IDirectorySchemaQueries GetQueries()
		{
			return GetServiceSchema().GetQueries();
		}

		public IDirectorySchemaQueries GetQueries(string forestName)
		{
			return GetServiceSchema().GetQueries(forestName);
		}

		public bool IsKnownAzureADAttribute(string nameOrOid)
		{
			return GetServiceSchema().IsKnownAzureADAttribute(nameOrOid);
		}

		public bool IsKnownAzureADObjectClass(string nameOrOid)
		{
			return GetServiceSchema().IsKnownAzureADObjectClass(nameOrOid);
		}
		#endregion

		#endregion

		/// <summary>
		/// Checks version compatibility before activating the remote provider. The service must
		/// also implement IAdaxesService, or the explicit cast throws InvalidCastException.
		/// </summary>
		public static IServiceDirectorySchemaProvider GetServiceSchemaProvider(IAdmService service)
		{
			if (service == null)
			{
				throw new ArgumentNullException("service");
			}

			service.EnsureVersionsCompatible();

			return (IServiceDirectorySchemaProvider)((IAdaxesService) service).ActivateRemoteObject(typeof(IServiceDirectorySchemaProvider), "ServiceSchema.rem");
		}

		/// <summary>
		/// Tries the string as a name or OID first, then as a GUID if it parses as one. On failure
		/// it either throws the unknown-object COM error or, with suppressException, returns null.
		/// </summary>
		internal static ObjectClass GetObjectClass(IDirectorySchema schema, string nameOrId, bool suppressException = false)
		{
			var objectClass = schema.TryGetObjectClass(nameOrId);
			if (objectClass != null)
				return objectClass;

			if (Guid.TryParse(nameOrId, out var objectClassGuid))
			{
				objectClass = schema.TryGetObjectClass(objectClassGuid);
				if (objectClass != null)
					return objectClass;
			}

			if (!suppressException)
			{
				throw new ComExceptionBuilder(E_ADS_UNKNOWN_OBJECT, null).CreateException();
			}
			return null;
		}

		internal static AttributeType GetAttributeType(IDirectorySchema schema, string nameOrId, bool suppressException = false)
		{
			var attributeType = schema.TryGetAttributeType(nameOrId);
			if (attributeType != null)
				return attributeType;

			if (Guid.TryParse(nameOrId, out var attributeGuid))
			{
				attributeType = schema.TryGetAttributeType(attributeGuid);
				if (attributeType != null)
					return attributeType;
			}

			if (!suppressException)
			{
				throw new ComExceptionBuilder(E_ADS_UNKNOWN_OBJECT, null).CreateException();
			}

			return null;
		}

		/// <summary>
		/// True when more than PingTimeInterval has passed since lastChecked, measured in local
		/// time, and always true while lastChecked is MinValue.
		/// </summary>
		private bool ItsTimeToPing
		{
			get
			{
				lock (this.syncRoot)
				{
					var tc = DateTime.Now;
					return tc.Subtract(this.lastChecked) > PingTimeInterval;
				}
			}
		}

		/// <summary>
		/// A new provider and cache object are created on every call.
		/// </summary>
		private IServiceDirectorySchema GetServiceSchema()
		{
			var schemaProvider = GetServiceSchemaProvider(this.service);
			var schemaCache = new DirectorySchemaCache(true);
			if (this.serviceSchema == null)
			{
				lock (this.syncRoot)
				{
					// Double-checked locking, so concurrent first callers load from the cache only
					// once.
					if (this.serviceSchema == null)
					{
						this.serviceSchema = (IServiceDirectorySchema) schemaCache.Load(schemaProvider.ContextId);
						(this.serviceSchema as IDirectorySchemaInternal)?.InitAfterDeserialization(this.service as IAdmServiceContext);
					}
				}
			}

			var needSync = false;
			if (this.serviceSchema == null)
			{
				needSync = true;
			}
			else if (this.ItsTimeToPing)
			{
				int remoteTimestampHash;
				try
				{
					remoteTimestampHash = schemaProvider.ModifyTimestampHash;
				}
				catch (System.Runtime.InteropServices.COMException e)
				{
					// Only the directory-unavailable error is absorbed; any other COM failure
					// propagates to the caller.
					if (e.ErrorCode != ComHresult.FromWin32(ERROR_DS_UNAVAILABLE))
					{
						throw;
					}
					// Using the local hash makes the schema look unchanged, so the cached copy
					// keeps serving and lastChecked moves forward, which delays the next attempt
					// by a minute.
					remoteTimestampHash = this.serviceSchema.ModifyTimestampHash;
				}
				if (this.serviceSchema.ModifyTimestampHash != remoteTimestampHash)
				{
					needSync = true;
				}
				else
				{
					lock (this.syncRoot)
					{
						// A matching hash only restarts the interval; the schema object is kept.
						this.lastChecked = DateTime.Now;
					}
				}
			}

			if (needSync)
			{
				lock (this.syncRoot)
				{
					// Rechecked under the lock, so threads that all saw a mismatch download just
					// once: the first one updates lastChecked, and ItsTimeToPing is then false for
					// the rest.
					if (this.serviceSchema == null || this.ItsTimeToPing)
					{
						this.serviceSchema = schemaProvider.GetSchema();
						((IDirectorySchemaInternal) this.serviceSchema).InitAfterDeserialization(this.service as IAdmServiceContext);
						// The fresh schema is saved to the cache before the timer restarts, so a
						// later first access in a new instance can load it.
						schemaCache.Save(this.serviceSchema);
						this.lastChecked = DateTime.Now;
					}
				}
			}

			return this.serviceSchema;
		}

		/// <summary>
		/// The default is Object, RETURN_AS_GUID selects Guid and RETURN_AS_OID selects Oid.
		/// Setting both flags throws ArgumentException.
		/// </summary>
		internal static ResultKind TrnaslateResultKind(ADM_ATTRIBUTESQUERY_ENUM queryCriteria)
		{
			var resultKind = ResultKind.Object;
			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RETURN_AS_GUID) != 0)
			{
				resultKind = ResultKind.Guid;
			}
			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RETURN_AS_OID) != 0)
			{
				if (resultKind != ResultKind.Object)
				{
					throw new ArgumentException(ServerInfoStrings.ErrorQueryCriteriaInvalid, "queryCriteria");
				}
				resultKind = ResultKind.Oid;
			}
			return resultKind;
		}

		/// <summary>
		/// The return-as flags are stripped first, and the UI-only and no-Adaxes flags map straight
		/// across and are removed. If nothing remains, GetEverything is added; otherwise OPTIONAL
		/// or REQUIRED must be present, or ArgumentException is thrown. Example:
		/// REQUIRED|RETURN_AS_GUID gives GetRequiredAttributes, while INCLUDE_SUPERIORS alone
		/// throws.
		/// </summary>
		internal static QueryAttributeOptions TranslateQueryCriteria(ADM_ATTRIBUTESQUERY_ENUM queryCriteria)
		{
			queryCriteria &= ~ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RETURN_AS_GUID;
			queryCriteria &= ~ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RETURN_AS_OID;

			QueryAttributeOptions queryOptions = QueryAttributeOptions.None;
			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_INCLUDE_ONLY_DEFAULT_UI_ATTRIBUTES) != 0)
			{
				queryOptions |= QueryAttributeOptions.IncludeOnlyDefaultUIAttributes;
				queryCriteria &= ~ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_INCLUDE_ONLY_DEFAULT_UI_ATTRIBUTES;
			}
			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_DO_NOT_INCLUDE_ADM_ATTRIBUTES) != 0)
			{
				queryOptions |= QueryAttributeOptions.DoNotIncludeAdaxesAttributes;
				queryCriteria &= ~ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_DO_NOT_INCLUDE_ADM_ATTRIBUTES;
			}

			if (queryCriteria == 0)
			{
				queryOptions |= QueryAttributeOptions.GetEverything;
				return queryOptions;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_OPTIONAL) != 0)
			{
				queryOptions |= QueryAttributeOptions.GetOptionalAttributes;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_REQUIRED) != 0)
			{
				queryOptions |= QueryAttributeOptions.GetRequiredAttributes;
			}

			// Leftover bits such as superiors, content rule or RDN, without optional or required,
			// are rejected here.
			if ((queryOptions & (QueryAttributeOptions.GetRequiredAttributes | QueryAttributeOptions.GetOptionalAttributes)) == 0)
			{
				throw new ArgumentException(ServerInfoStrings.ErrorQueryCriteriaInvalid, "queryCriteria");
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_INCLUDE_SUPERIORS) != 0)
			{
				queryOptions |= QueryAttributeOptions.IncludeSuperiors;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_RESPECT_CONTENT_RULE) != 0)
			{
				queryOptions |= QueryAttributeOptions.RespectContentRule;
			}

			if ((queryCriteria & ADM_ATTRIBUTESQUERY_ENUM.ADM_ATTRIBUTESQUERY_TREAT_RDN_AS_REQUIRED) != 0)
			{
				queryOptions |= QueryAttributeOptions.TreatRdnAsRequired;
			}

			return queryOptions;
		}
	}
}
