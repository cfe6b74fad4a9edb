/*
 * Runs directory searches against an Azure AD backend store and turns the raw LDAP responses into
 * AdmSearchResult objects in the public, Adaxes-facing form. The source overrides hooks of its
 * base class: a fetch context that maps requested attribute names to backend names, a base DN and
 * filter built from the criteria, result factories, and an error handler that retries a search
 * after an object was renamed. Both factories first resolve every internal DN in a response in one
 * batch, then map each attribute name and convert DN, objectClass and RDN values back to public
 * form. A static registry of calculated attribute handlers, shared by all instances, derives extra
 * attributes and lists internal properties that are stripped before results are added. For
 * attribute-scope queries, results outside the managed domain are collected and searched again in
 * their own on-premises domain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Directory.Schema;
using RequestHelper = Daldalio.Adaxes.Directory.Ldap.LdapRequestHelper;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store {

	internal class AzureADSearchResultSource : DirectoryConnectorSearchResultSource {
		#region Repository

		/// <summary>
		/// Fetch context for Azure AD: it takes the owner's backend store, turns on
		/// ProcessArtificialMailboxes, reports DirectoryType.AzureAD and rewrites each attribute to
		/// load into its backend name.
		/// </summary>
		private class AzureADFetchSearchResultContext : FetchSearchResultContext {
			private readonly AzureADObjectBackendStore backendStore;

			public AzureADFetchSearchResultContext(SearchFetchingResultBuilder resultBuilder, AzureADSearchResultSource owner) : base(resultBuilder, owner) {
				backendStore = owner.backendStore;
				ProcessArtificialMailboxes = true;
			}

			public override DirectoryType DirectoryType {
				get { return DirectoryType.AzureAD; }
			}

			public override void TryAddSearchResult(AdmSearchResult searchResult) {
				// Internal properties such as userType are requested only so calculated handlers
				// can read them; each name in the registry's set is removed here before the result
				// reaches the base implementation.
				foreach (string internalProperty in calculatedAttributeHandlers.InternalProperties) {
					searchResult.Properties.Remove(internalProperty);
				}

				base.TryAddSearchResult(searchResult);
			}

			protected override void AddAttributeToLoadCore(string attributeName) {
				// The description is treated as a prefix of the requested name: when it is
				// shorter, the tail is appended to the backend name unchanged, so
				// "member;range=0-1499" becomes "<backend name of member>;range=0-1499"; without a
				// tail the backend name is used as is.
				string adminInterfaceStyleAttributeName = AdsiHelper.GetAttributeDescription(attributeName);
				string backendAttributeName = AzureADAttributeMap.ToBackendAttribute(adminInterfaceStyleAttributeName);
				string backendNameWithExtensions = adminInterfaceStyleAttributeName.Length == attributeName.Length
					? backendAttributeName
					: backendAttributeName + attributeName.Substring(adminInterfaceStyleAttributeName.Length);

				base.AddAttributeToLoadCore(backendNameWithExtensions);
			}

			protected AzureADObjectBackendStore BackendStore {
				get { return backendStore; }
			}
		}

		/// <summary>
		/// Attribute-scope variant: results in the managed domain go through normally, while the
		/// DNs of all other results are held back for ProcessExternalObjectDNs.
		/// </summary>
		private class AzureADFetchAttributeScopeSearchResultContext : AzureADFetchSearchResultContext {
			private List<string> externalObjectDNs = null;

			public AzureADFetchAttributeScopeSearchResultContext(SearchFetchingResultBuilder resultBuilder, AzureADSearchResultSource owner) : base(resultBuilder, owner) { }

			public override void TryAddSearchResult(AdmSearchResult searchResult) {
				// An ordinal, case-insensitive suffix test on the raw DN string, so
				// "CN=x,DC=a,DC=b" passes when the default naming context is "dc=a,dc=b".
				if (searchResult.AdsPath.DN.EndsWith(BackendStore.ManagedDomain.DefaultNamingContext, StringComparison.OrdinalIgnoreCase)) {
					base.TryAddSearchResult(searchResult);
				}
				else {
					// The list is created lazily, only once the first external DN shows up.
					if (externalObjectDNs == null) {
						externalObjectDNs = new List<string>();
					}

					externalObjectDNs.Add(searchResult.AdsPath.DN);
				}
			}

			public IList<string> ExternalObjectDNs {
				// When nothing was collected this returns a fixed empty array, which cannot be
				// cleared or added to; callers must check Count first, as ProcessExternalObjectDNs
				// does.
				get { return externalObjectDNs ?? (IList<string>)Array.Empty<string>(); }
			}
		}

		/// <summary>
		/// Factory used when no extending attributes are loaded; it hands property creation and
		/// path building back to the owning source.
		/// </summary>
		private class PlainAdmSearchResultFactory : PlainAdmSearchResultFactoryBase {
			private readonly AzureADSearchResultSource source;

			public PlainAdmSearchResultFactory(FetchSearchResultContext context, AzureADSearchResultSource source) : base(context) {
				this.source = source;
			}

			public override void CreateSearchResults(SearchResultEntryCollection searchResultEntries) {
				// Queues and resolves every internal DN of the response in one batch before the
				// base builds results, which then calls back into converters that translate those
				// same DNs.
				source.ResolveInternalDNs(searchResultEntries);

				base.CreateSearchResults(searchResultEntries);
			}

			protected override AdmSearchResultProperty CreateSearchResultProperty(string name, ADSTYPEENUM adsType, object[] values, SearchResultEntry rawEntry) {
				return source.CreateSearchResultProperty(name, adsType, values, rawEntry);
			}

			protected override AdsPath GetSearchResultPath(string dn) {
				return source.BuildSearchResultPath(dn);
			}
		}

		/// <summary>
		/// Same delegation as PlainAdmSearchResultFactory, on top of the base factory used when
		/// extending attributes are loaded.
		/// </summary>
		private class ExtendingAttributesSearchResultFactory : ExtendingAttributesSearchResultFactoryBase {
			private readonly AzureADSearchResultSource source;
			public ExtendingAttributesSearchResultFactory(FetchSearchResultContext context, AzureADSearchResultSource source) : base(context) { this.source = source; }

			public override void CreateSearchResults(SearchResultEntryCollection searchResultEntries) {
				source.ResolveInternalDNs(searchResultEntries);
				base.CreateSearchResults(searchResultEntries);
			}

			protected override AdmSearchResultProperty CreateSearchResultProperty(string name, ADSTYPEENUM adsType, object[] values, SearchResultEntry rawEntry) {
				return source.CreateSearchResultProperty(name, adsType, values, rawEntry);
			}

			protected override AdsPath GetSearchResultPath(string dn) {
				return source.BuildSearchResultPath(dn);
			}
		}

		private class SearchRequestErrorHandler : IDirectoryRequestErrorHandler {
			private readonly AzureADSearchResultSource source;
			public SearchRequestErrorHandler(AzureADSearchResultSource source) { this.source = source; }

			/// <summary>
			/// Only a DirectoryOperationException whose result code is NoSuchObject is handled; in
			/// every other case null is returned rather than a request to reissue.
			/// </summary>
			public DirectoryRequest HandleError(DirectoryRequest failedRequest, DirectoryException exception) {
				if (!(exception is DirectoryOperationException operationException)) {
					return null;
				}

				if (operationException.Response.ResultCode == ResultCode.NoSuchObject) {
					SearchRequest failedSearchRequest = (SearchRequest)failedRequest;

					// The failed request carries an internal DN; it is turned back into a public
					// DN, and when that conversion yields null the handler gives up.
					string originalDN = source.backendStore.DNConvert.FromInternalDN(failedSearchRequest.DistinguishedName, false);
					if (originalDN == null) {
						return null;
					}

					string newDN = TryRecoverDN(originalDN);
					if (newDN != null) {
						// The recovered public DN must also convert to an internal DN; only after
						// both conversions succeed is the owner notified of the rename and the
						// same request object rewritten and returned.
						string newInternalDN = source.backendStore.DNConvert.ToInternalDN(newDN);
						if (newInternalDN == null) {
							return null;
						}

						source.NotifyDNChanged(originalDN, newDN);

						failedSearchRequest.DistinguishedName = newInternalDN;
						return failedSearchRequest;
					}
				}

				return null;
			}

			/// <summary>
			/// Looks up the object id recorded for the old DN, fetches the object by a GUID-based
			/// path and returns its current DN. Returns null when no id is known, the object is not
			/// found, or the DN still equals the old one when compared as DN objects rather than as
			/// strings.
			/// </summary>
			private string TryRecoverDN(string originalDN) {
				Guid? objectId = source.GetObjectIdForDN(originalDN);
				if (objectId == null) {
					return null;
				}

				var prevDN = new DN(originalDN);

				var objectPath = new AdsPath("Adaxes", source.backendStore.ManagedDomain.Name, objectId.Value);
				// No properties are requested; only the returned AdsPath is needed to read the
				// current DN.
				AdmSearchResult searchResult = source.Connector.GetObject(objectPath, Array.Empty<string>(), true, source.OperationContext);
				if (searchResult == null) {
					return null;
				}

				string newDN = searchResult.AdsPath.DN;
				if (new DN(newDN).Equals(prevDN)) {
					return null;
				}

				return newDN;
			}
		}

		/// <summary>
		/// Registry that also collects, case-insensitively, the internal property names required by
		/// handlers implementing IRequireInternalPropertyHandler, so a name added by two handlers
		/// is stored once.
		/// </summary>
		private class AzureADCalculatedAttributeHandlerRegistry : CalculatedAttributeHandlerRegistry {
			private readonly HashSet<string> internalProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			public override void Register(CalculatedAttributeHandler handler) {
				base.Register(handler);

				if (handler is IRequireInternalPropertyHandler requireInternalProps) {
					// Names are collected at registration, so the set is complete once
					// CreateCalculatedAttributeHandlers returns.
					requireInternalProps.AddRequiredInternalProperties(internalProperties);
				}
			}

			public HashSet<string> InternalProperties {
				get { return internalProperties; }
			}
		}

		/// <summary>
		/// Reports pwdLastSet as 0 whenever the top bit of userAccountControl is set, and otherwise
		/// leaves the loaded pwdLastSet alone.
		/// </summary>
		private class PwdLastSetAttributeHandler : CalculatedAttributeHandler {
			public override string AttributeName { get { return "pwdLastSet"; } }

			public override bool ExplicitlySpecifiedOnly { get { return false; } }

			public override void AddRequiredProperties(FetchSearchResultContext context) {
				context.AddAttributeToLoad("pwdLastSet", true);
				context.AddAttributeToLoad("userAccountControl", false);
			}

			public override void CalculateValues(AdmSearchResult searchResult, AdmSearchResult extendingSearchResult, FetchSearchResultContext context) {
				if (!searchResult.ContainsProperty("userAccountControl")) {
					return;
				}

				// The unchecked cast turns 0x80000000, which exceeds int.MaxValue, into
				// int.MinValue so it can be ANDed with the int value. Example: 0x80000200 keeps
				// the bit and pwdLastSet is replaced; 0x200 gives 0 and the method returns.
				if ((searchResult.GetValue<int>("userAccountControl") & unchecked((int)0x80000000)) == 0) {
					return;
				}

				// Any loaded value is removed first so the result holds exactly one pwdLastSet
				// property containing a single 0 large integer.
				searchResult.Properties.Remove("pwdLastSet");
				searchResult.Properties.Add(new AdmSearchResultProperty("pwdLastSet", ADSTYPEENUM.ADSTYPE_LARGE_INTEGER, new object[] { 0L }));
			}
		}

		private class AzureManagedByListAttributeHandler : AdmManagedByListAttributeHandler {
			/// <summary>
			/// On top of the base requirements, objectClass and adm-ManagedByList are loaded so the
			/// object type is known in CalculateValues.
			/// </summary>
			public override void AddRequiredProperties(FetchSearchResultContext context) {
				base.AddRequiredProperties(context);

				context.AddAttributeToLoad("objectClass", false);
				context.AddAttributeToLoad("adm-ManagedByList", true);
			}

			public override void CalculateValues(AdmSearchResult searchResult, AdmSearchResult extendingSearchResult, FetchSearchResultContext context) {
				// Group objects, matched case-insensitively by ObjectType, skip the base
				// calculation entirely.
				if (StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "group")) {
					return;
				}

				base.CalculateValues(searchResult, extendingSearchResult, context);
			}
		}

		private class AdmOwnersAttributeHandler : CalculatedAttributeHandler {
			public override string AttributeName { get { return "adm-Owners"; } }

			public override void AddRequiredProperties(FetchSearchResultContext context) {
				context.AddAttributeToLoad("adm-ManagedByList", false);
			}

			/// <summary>
			/// Exposes adm-ManagedByList as adm-Owners, sorted ordinally; an existing adm-Owners
			/// value is kept, and nothing is added when the list is absent.
			/// </summary>
			public override void CalculateValues(AdmSearchResult searchResult, AdmSearchResult extendingSearchResult, FetchSearchResultContext context) {
				if (searchResult.ContainsProperty("adm-Owners")) {
					return;
				}

				string[] managedByList = searchResult.GetValues<string>("adm-ManagedByList");
				if (managedByList == null) {
					return;
				}

				// Ordinal order compares character codes, so "CN=Ann" sorts before "CN=bob"
				// because 'A' is 65 and 'b' is 98.
				Array.Sort(managedByList, StringComparer.Ordinal);

				searchResult.Properties.Add(new AdmSearchResultProperty("adm-Owners", ADSTYPEENUM.ADSTYPE_DN_STRING, managedByList));
			}
		}

		/// <summary>
		/// Derives adm-Guest from userType and registers userType as internal, so the raw value is
		/// dropped before results are added.
		/// </summary>
		private class AdmGuestAttributeHandler : CalculatedAttributeHandler, IRequireInternalPropertyHandler {
			public void AddRequiredInternalProperties(ISet<string> properties) {
				properties.Add("userType");
			}

			public override string AttributeName { get { return "adm-Guest"; } }

			public override void AddRequiredProperties(FetchSearchResultContext context) {
				context.AddAttributeToLoad("userType", true);
			}

			public override void CalculateValues(AdmSearchResult searchResult, AdmSearchResult extendingSearchResult, FetchSearchResultContext context) {
				// A missing userType yields null and no adm-Guest property; any present value
				// other than UserType.Guest gives false.
				var userType = (UserType?)searchResult.GetValue<int?>("userType");
				if (userType == null) {
					return;
				}

				var value = userType.Value == UserType.Guest;

				searchResult.Properties.Add(new AdmSearchResultProperty("adm-Guest", ADSTYPEENUM.ADSTYPE_BOOLEAN, new object[] { value }));
			}
		}

		/// <summary>
		/// Marker for handlers whose source attributes must be loaded but then hidden from results.
		/// </summary>
		private interface IRequireInternalPropertyHandler {
			void AddRequiredInternalProperties(ISet<string> properties);
		}
		#endregion

		/// <summary>
		/// Supplies DN conversion between internal and public forms and the managed domain settings
		/// used for paths and filters.
		/// </summary>
		private readonly AzureADObjectBackendStore backendStore;

		public AzureADSearchResultSource(AzureADObjectBackendStore backendStore, IDirectoryConnector connector, DirectoryConnectorOperationContext operationContext) : base(connector, operationContext) {
			this.backendStore = backendStore;
		}

		/// <summary>
		/// Backend server info; ResolveInternalDNs reads attribute syntaxes from its schema.
		/// </summary>
		protected override NtdsServerInfo ServerInfo { get { return ServerInfoFactory.GetBackendServerInfo(); } }

		protected override CalculatedAttributeHandlerRegistry CalculatedAttributeHandlers { get { return calculatedAttributeHandlers; } }

		protected override void Fetch(SearchFetchingResultBuilder resultBuilder) {
			// RootDSE requests are answered locally from server info, without an LDAP search.
			if (BaseObjectPath.PathType == AdsPathType.RootDse) {
				FetchRootDse(resultBuilder);
			}
			else {
				base.Fetch(resultBuilder);
			}
		}

		protected override Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken) {
			if (BaseObjectPath.PathType == AdsPathType.RootDse) {
				// FetchRootDse runs synchronously, so an already completed task is returned.
				FetchRootDse(resultBuilder);
				return Task.FromResult(0);
			}
			return base.FetchAsync(resultBuilder, cancellationToken);
		}

		/// <summary>
		/// The context type depends on whether an attribute-scope query is set; post-filter
		/// properties are loaded too so the filter can be checked against the results.
		/// </summary>
		protected override FetchSearchResultContext CreateFetchSearchResultContext(SearchFetchingResultBuilder resultBuilder) {
			FetchSearchResultContext context;

			if (!string.IsNullOrEmpty(AttributeScopeQuery)) {
				context = new AzureADFetchAttributeScopeSearchResultContext(resultBuilder, this);
			}
			else {
				context = new AzureADFetchSearchResultContext(resultBuilder, this);
			}

			IEnumerable<string> attributesToLoad = context.RequestedAttributes.Values;
			if (context.PostFilter != null) {
				attributesToLoad = attributesToLoad.Concat(context.PostFilter.RequiredProperties);
			}

			context.AddAttributesToLoad(attributesToLoad, false);

			if (context.HasExtendingAttributesToLoad()) {
				// objectGuid is requested under the same condition CreateSearchResultFactory uses
				// to choose ExtendingAttributesSearchResultFactory.
				context.AddAttributeToLoad("objectGuid", false);
			}

			return context;
		}

		protected override IDirectoryRequestErrorHandler CreateDirectoryRequestErrorHandler() {
			return new SearchRequestErrorHandler(this);
		}

		protected override string BuildBaseDN(FetchSearchResultContext context) {
			// A base path with no internal counterpart fails with DirectoryObjectNotFoundException
			// before any request is sent.
			AdsPath internalPath = backendStore.DNConvert.ToInternalAdsPath(BaseObjectPath);
			if (internalPath == null) {
				throw new DirectoryObjectNotFoundException();
			}
			return RequestHelper.ConvertToDistinguishedName(internalPath);
		}

		protected override string BuildSearchFilter(FetchSearchResultContext context) {
			// The criteria converter gets the public base DN, the client's time zone or else the
			// server's local one, and the tombstone flag.
			var addContext = new AzureADConvertCriteriaContext(RequestHelper.ConvertToDistinguishedName(BaseObjectPath), backendStore, SharedData) {
				TimeZone = ClientContext?.TimeZone ?? TimeZoneInfo.Local,
				SearchInTombstone = Tombstone,
			};

			string searchFilter = AzureADCriteria2LdapFilterConverter.Instance.ToFilter(Criteria, addContext);

			ICollection<string> domainsToHideSyncedObjectsFrom = backendStore.ManagedDomain.DomainsToHideSyncedObjectsFrom;
			// With no domains configured, the converted filter is returned unchanged.
			if (domainsToHideSyncedObjectsFrom.Count == 0) {
				return searchFilter;
			}

			// Twice the filter length is only an initial capacity; the builder grows as needed.
			var extendedSearchFilterBuilder = new StringBuilder(searchFilter.Length * 2);
			// Attribute-scope form, with F the criteria filter and X the
			// synced-from-hidden-domains clause: (|(&F(!X))X), so objects matched by X are
			// returned even if F rejects them.
			if (!string.IsNullOrEmpty(AttributeScopeQuery)) {
				extendedSearchFilterBuilder.Append("(|");

				extendedSearchFilterBuilder.Append("(&");
				extendedSearchFilterBuilder.Append(searchFilter);
				AppendOnPremisesDomainsFilter(extendedSearchFilterBuilder, domainsToHideSyncedObjectsFrom, true);
				extendedSearchFilterBuilder.Append(")");
				
				AppendOnPremisesDomainsFilter(extendedSearchFilterBuilder, domainsToHideSyncedObjectsFrom, false);
				extendedSearchFilterBuilder.Append(")");

				return extendedSearchFilterBuilder.ToString();
			}

			// Ordinary form: (&F(!X)), which removes objects synced from any listed domain.
			extendedSearchFilterBuilder.Append("(&");
			extendedSearchFilterBuilder.Append(searchFilter);
			AppendOnPremisesDomainsFilter(extendedSearchFilterBuilder, domainsToHideSyncedObjectsFrom, true);
			extendedSearchFilterBuilder.Append(")");

			return extendedSearchFilterBuilder.ToString();
		}

		/// <summary>
		/// Builds X as (&amp;(onPremisesObjectGuid=*)(|one clause per domain)), wrapped in (!...)
		/// when addNegation is set. Callers pass a non-empty collection, so the OR group is never
		/// empty.
		/// </summary>
		private static void AppendOnPremisesDomainsFilter(StringBuilder result, ICollection<string> domains, bool addNegation) {
			if (addNegation) {
				result.Append("(!");
			}

			result.Append("(&");
			result.Append("(onPremisesObjectGuid=*)");
			result.Append("(|");
			foreach (string domain in domains) {
				result.Append(FilterBuilder.Create("onPremisesDomainName", domain));
			}

			result.Append(")");
			result.Append(")");

			if (addNegation) {
				result.Append(")");
			}
		}

		protected override AsqRequestControl CreateAsqRequestControl(string attributeScopeQueryArg) {
			// The attribute named in the attribute-scope query is translated to its backend name
			// before the control is built.
			return new AsqRequestControl(AzureADAttributeMap.ToBackendAttribute(attributeScopeQueryArg));
		}

		protected override AdmSearchResultFactory CreateSearchResultFactory(FetchSearchResultContext context) {
			// Extending attributes decide the factory; both factories share the same DN resolution
			// and property mapping.
			if (!context.HasExtendingAttributesToLoad()) {
				return new PlainAdmSearchResultFactory(context, this);
			}

			return new ExtendingAttributesSearchResultFactory(context, this);
		}

		protected override void ProcessSearchResponse(SearchResponse response, FetchSearchResultContext context) {
			base.ProcessSearchResponse(response, context);

			// After the base has processed the response, DNs held back by an attribute-scope
			// context are searched in their own domains.
			if (context is AzureADFetchAttributeScopeSearchResultContext attributeScopeContext) {
				ProcessExternalObjectDNs(attributeScopeContext);
			}
		}

		#region Static

		/// <summary>
		/// Maps backend-only objectClass values to public ones; a null entry drops the value from
		/// objectClass, and any value not listed passes through unchanged. Example:
		/// adm-AzureSyncedUser becomes user, while adm-AzureTop is removed.
		/// </summary>
		private static readonly Dictionary<string, string> objectClassMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
			{ "adm-AzureSyncedUser", "user" },
			{ "adm-AzureSyncedGroup", "group" },
			{ "adm-AzureSyncedObject", null },
			{ "adm-AzureTop", null },
			{ "adm-AzureDomainDns", "domainDns" },
			{ "adm-AzureOrganizationalUnit", "organizationalUnit" },
			{ "adm-AzureDeletedObjectContainer", "container" },
			{ "adm-SyncPendingPropertiesObject", null },
		};

		/// <summary>
		/// Built once for the type and shared by every instance, which is why
		/// TryGetAdaxesSchemaPropertyName can stay static.
		/// </summary>
		private static readonly AzureADCalculatedAttributeHandlerRegistry calculatedAttributeHandlers = CreateCalculatedAttributeHandlers();

		public static bool IsExplicitlySpecifiedOnlyAttribute(string name) {
			return calculatedAttributeHandlers.ExplicitlySpecifiedOnly(name);
		}

		/// <summary>
		/// The distinguishedName value and other DN values pass different flags to FromInternalDN;
		/// a null result drops the value in CreateSearchResultProperty.
		/// </summary>
		private object ConvertDistinguishedNameValue(object value, SearchResultEntry rawEntry) {
			return backendStore.DNConvert.FromInternalDN((string)value, true);
		}

		private object ConvertDNValue(object value, SearchResultEntry rawEntry) {
			return backendStore.DNConvert.FromInternalDN((string)value, false);
		}

		private object ConvertRdnValue(object value, SearchResultEntry rawEntry) {
			return AzureADDNConvert.FromInternalRdnValue((string)value);
		}

		private static object ConvertObjectClassValue(object value, SearchResultEntry rawEntry) {
			string objectClassValue = (string)value;
			if (!objectClassMap.TryGetValue(objectClassValue, out string converted)) {
				// unchanged
				return objectClassValue;
			}

			// converted or removed
			return converted;
		}

		private AdsPath BuildSearchResultPath(string dn) {
			// The path pairs the managed domain name with the DN converted back to public form.
			string publicDN = backendStore.DNConvert.FromInternalDN(dn, true);
			return new AdsPath(backendStore.ManagedDomain.Name, publicDN);
		}

		/// <summary>
		/// Returns null for any attribute without a schema mapping; otherwise the property takes
		/// the public name plus any option tail and converted values.
		/// </summary>
		private AdmSearchResultProperty CreateSearchResultProperty(string name, ADSTYPEENUM adsType, object[] values, SearchResultEntry rawEntry) {
			string shortProperyName = AdsiHelper.GetAttributeDescription(name);
			if (!TryGetAdaxesSchemaPropertyName(shortProperyName, out string schemaPropertyName)) {
				// does not require any mapping
				return null;
			}

			string propertyNameWithExtensions = shortProperyName.Length == name.Length ? schemaPropertyName : schemaPropertyName + name.Substring(shortProperyName.Length);

			AdmSearchResultProperty result = new AdmSearchResultProperty() {
				Name = propertyNameWithExtensions,
				AdsType = adsType,
			};

			// Post process values
			Func<object, SearchResultEntry, object> specificPostProcessor = null;
			// DN-string syntax is checked first, so only non-DN attributes can reach the
			// objectClass and name/cn converters.
			if (adsType == ADSTYPEENUM.ADSTYPE_DN_STRING) {
				if (StringComparer.OrdinalIgnoreCase.Equals(propertyNameWithExtensions, "distinguishedName")) {
					specificPostProcessor = ConvertDistinguishedNameValue;
				}
				else {
					specificPostProcessor = ConvertDNValue;
				}
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(schemaPropertyName, "objectClass")) {
				specificPostProcessor = ConvertObjectClassValue;
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(schemaPropertyName, "name") || StringComparer.OrdinalIgnoreCase.Equals(schemaPropertyName, "cn")) {
				specificPostProcessor = ConvertRdnValue;
			}

			foreach (object value in values) {
				object processedValue = value;
				if (specificPostProcessor != null) {
					processedValue = specificPostProcessor(processedValue, rawEntry);
					// A converter returning null drops that value; the property is still returned
					// even if every value is dropped.
					if (processedValue == null) {
						// skipped
						continue;
					}
				}

				result.Values.Add(processedValue);
			}

			return result;
		}

		/// <summary>
		/// Queues each entry DN and each value of mapped DN-syntax attributes, then resolves the
		/// whole set with one EnsureInternalDNsResolved call, made even when there are no entries.
		/// </summary>
		private void ResolveInternalDNs(SearchResultEntryCollection entries) {
			foreach (SearchResultEntry entry in entries) {
				backendStore.DNConvert.AddInternalDNToResolve(entry.DistinguishedName);

				foreach (DictionaryEntry dictEntry in entry.Attributes) {
					DirectoryAttribute attr = (DirectoryAttribute)dictEntry.Value;
					// Empty attributes and attributes with no public mapping are skipped, so their
					// values are never queued.
					if (attr.Count == 0) {
						continue;
					}

					string attrName = AdsiHelper.GetAttributeDescription(attr.Name);
					if (!TryGetAdaxesSchemaPropertyName(attrName, out string schemaPropertyName)) {
						continue;
					}

					// The syntax is looked up by backend attribute name in the backend schema;
					// only values that FromLdap returns as strings are queued.
					Syntax syntax = ServerInfo.DirectorySchema.GetAttributeSyntax(attrName);
					if (!syntax.Type.IsDNSyntax()) {
						continue;
					}

					foreach (object attrValue in attr) {
						if (syntax.FromLdap(attrValue) is string dnVal) {
							backendStore.DNConvert.AddInternalDNToResolve(dnVal);	
						}
					}
				}
			}

			backendStore.DNConvert.EnsureInternalDNsResolved();
		}

		/// <summary>
		/// Maps a backend attribute name to its public name. An unmapped name is accepted unchanged
		/// only if it is a registered internal property, so handlers can still read it; a mapping
		/// to a name missing from the Azure AD schema yields false and null.
		/// </summary>
		private static bool TryGetAdaxesSchemaPropertyName(string backendAttrName, out string result) {
			result = AzureADAttributeMap.FromBackendAttribute(backendAttrName);
			if (result == null) {
				if (calculatedAttributeHandlers.InternalProperties.Contains(backendAttrName)) {
					result = backendAttrName;
					return true;
				}

				return false;
			}

			if (!AzureADDirectorySchema.Instance.ContainsAttributeType(result)) {
				// FromBackendAttribute mapped to nonexistent frontend attribute
				result = null;
				return false;
			}

			return true;
		}

		private void FetchRootDse(SearchFetchingResultBuilder resultBuilder) {
			// The context is created only to read the requested attributes; server info comes from
			// the path's own server rather than the backend.
			var context = CreateFetchSearchResultContext(resultBuilder);
			IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(BaseObjectPath.Server);
			AdmSearchResult searchResult = new AdmSearchResult(BaseObjectPath);

			// "*" returns the three RootDSE attributes, but adm-DirectoryType is added only when
			// named explicitly.
			bool retrieveAll = context.RequestedAttributes.ContainsKey("*");
			if (retrieveAll || context.RequestedAttributes.ContainsKey("defaultNamingContext")) {
				searchResult.Properties.Add(new AdmSearchResultProperty("defaultNamingContext", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new object[] { serverInfo.RootDse.DefaultNamingContext }));
			}

			if (retrieveAll || context.RequestedAttributes.ContainsKey("dnsHostName")) {
				searchResult.Properties.Add(new AdmSearchResultProperty("dnsHostName", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new object[] { serverInfo.RootDse.DnsHostname }));
			}

			if (retrieveAll || context.RequestedAttributes.ContainsKey("namingContexts")) {
				searchResult.Properties.Add(new AdmSearchResultProperty("namingContexts", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, serverInfo.RootDse.NamingContexts.Cast<object>().ToArray()));
			}

			if (context.RequestedAttributes.ContainsKey("adm-DirectoryType")) {
				searchResult.Properties.Add(new AdmSearchResultProperty("adm-DirectoryType", ADSTYPEENUM.ADSTYPE_INTEGER, new object[] { (int)DirectoryType.AzureAD }));
			}

			// Exactly one result is produced, and the search is marked complete right away.
			resultBuilder.AddSearchResult(searchResult);
			resultBuilder.SetSearchIsCompleted();
		}

		private static AzureADCalculatedAttributeHandlerRegistry CreateCalculatedAttributeHandlers() {
			var result = new AzureADCalculatedAttributeHandlerRegistry();

			// Common handlers are registered first, then the Azure AD ones.
			AddCommonCalculatedAttributesHandlers(result);
			result.Register(new DirectoryTypeAttributeHandler(DirectoryType.AzureAD));
			result.Register(new PwdLastSetAttributeHandler());
			result.Register(new AzureManagedByListAttributeHandler());
			result.Register(new AdmOwnersAttributeHandler());
			result.Register(new AdmGuestAttributeHandler());

			return result;
		}

		/// <summary>
		/// Groups the held-back DNs by domain, case-insensitively, and for each managed on-premises
		/// domain runs one search combining those DNs with the original criteria.
		/// </summary>
		private void ProcessExternalObjectDNs(AzureADFetchAttributeScopeSearchResultContext context) {
			if (context.ExternalObjectDNs.Count == 0) {
				return;
			}

			Dictionary<string, List<string>> processedDomains = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
			foreach (string externalObjectDN in context.ExternalObjectDNs) {
				string externalObjectDomain = AdsiHelper.GetObjectDomain(new DN(externalObjectDN));
				if (!processedDomains.TryGetValue(externalObjectDomain, out var list)) {
					list = new List<string>();
					processedDomains.Add(externalObjectDomain, list);
				}

				list.Add(externalObjectDN);
			}

			// Clearing empties the context's list, so a later call with the same context starts
			// with none; this point is reached only when the list exists, since an empty one
			// returns above.
			context.ExternalObjectDNs.Clear();

			foreach (KeyValuePair<string, List<string>> item in processedDomains) {
				// DNs in a domain that is not managed, or not on-premises, are dropped without a
				// search.
				if (!ManagedDomainServices.TryGetManagedDomain(item.Key, out var domain)) {
					continue;
				}

				// responses is in the backend format, therefore we have to use on-premises as backend type
				if (domain.DirectoryType != DirectoryType.OnPremise) {
					continue;
				}

				// Criteria.CreateForDNs is fully qualified because the inherited Criteria member
				// has the same name; its result is ANDed with the caller's criteria.
				var externalObjectsCriteria = Daldalio.Adaxes.Directory.Criteria.Criteria.CreateForDNs(item.Value, "*").MergeWith(Criteria, LogicalOperator.And);
				// The current PropertiesToLoad is copied into a new array for the domain search.
				var externalObjectDomainPropertiesToLoad = new string[PropertiesToLoad.Count];
				PropertiesToLoad.CopyTo(externalObjectDomainPropertiesToLoad, 0);

				IEnumerable<AdmSearchResult> searchResults = DirectorySearcherBuilder.Default(new AdsPath(domain.Name, domain.DefaultNamingContext))
					.Criteria(externalObjectsCriteria)
					.PropertiesToLoad(externalObjectDomainPropertiesToLoad)
					.Build();

				foreach (AdmSearchResult searchResult in searchResults) {
					// These results go straight to the result builder and skip the context's
					// TryAddSearchResult, so neither internal-property stripping nor the domain
					// check applies to them.
					context.ResultBuilder.AddSearchResult(searchResult);
				}
			}
		}
		#endregion
	}

}
