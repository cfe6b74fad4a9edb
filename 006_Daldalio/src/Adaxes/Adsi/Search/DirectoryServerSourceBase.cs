namespace Daldalio.Adaxes.Adsi.Search
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.DirectoryServices.Protocols;
	using System.Globalization;
	using System.Linq;
	using System.Net;
	using System.Runtime.InteropServices;
	using Daldalio.Adaxes.Backend;
	using Daldalio.Adaxes.Directory;
	using Daldalio.Adaxes.Directory.ServerInfo;
	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Resources;
	using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;
	using ADSTYPE = Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM;

	internal abstract class DirectoryServerSourceBase : SearchResultSource,
		IDirectorySynchronizationCapability, ITombstoneSearchCapability,
		IDirectoryRequestErrorHandler
	{
		#region FetchSearchResultContext class

		protected class FetchSearchResultContext
		{
			/// <summary>
			/// Results of the search.
			/// </summary>
			private readonly SearchFetchingResultBuilder resultBuilder;
			/// <inheritdoc cref="RequestedAttributes"/>
			private readonly HashSet<string> requestedAttributes;
			/// <inheritdoc cref="ExtraAttributes"/>
			private readonly HashSet<string> extraAttributes;
			/// <inheritdoc cref="ExtendingAttributes"/>
			private readonly HashSet<string> extendingAttributes;
			/// <inheritdoc cref="ExtraExtendingAttributes"/>
			private readonly HashSet<string> extraExtendingAttributes;
			/// <inheritdoc cref="ArtificialClassProviders"/>
			private readonly List<ArtificialObjectClassProvider> artificialClassProviders;

			//cached for the fetch
			private readonly NtdsServerInfo serverInfo;
			private readonly AdsPath baseObjectPath;
			private readonly DirectorySearchResultFilter searchResultFilter;

			public FetchSearchResultContext(SearchFetchingResultBuilder resultBuilder, DirectoryServerSourceBase owner)
			{
				this.resultBuilder = resultBuilder;
				this.artificialClassProviders = new List<ArtificialObjectClassProvider>();
				this.serverInfo = owner.ServerInfo;
				this.baseObjectPath = owner.BaseObjectPath;
				this.searchResultFilter = owner.SearchResultFilter;

				this.requestedAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				this.extraAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

				this.extendingAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				this.extraExtendingAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			}

			/// <summary>
			/// Gets the results of the search.
			/// </summary>
			public SearchFetchingResultBuilder ResultBuilder
			{
				get { return this.resultBuilder; }
			}

			/// <summary>
			/// Gets the list that contains the providers for the artificial object classes
			/// that corresponds to attributes requested from LDAP directory and 
			/// that should be fetched in artificial class form.
			/// </summary>
			public List<ArtificialObjectClassProvider> ArtificialClassProviders
			{
				get { return this.artificialClassProviders; }
			}

			/// <summary>
			/// Gets the set that contains attributes that should be fetched as explicitly requested 
			/// without additional attributes to filter search results. 
			/// </summary>
			/// <remarks>
			/// The attributes names should be compared case insensetively.
			/// <para/>
			/// This collection can be modified by provider.
			/// </remarks>
			public HashSet<string> RequestedAttributes
			{
				get { return this.requestedAttributes; }
			}

			/// <summary>
			/// Gets the set that contains extra attributes that should be fetched to filter 
			/// search results but are not explicitly requested.
			/// </summary>
			/// <remarks>
			/// The attributes names should be compared case insensetively.
			/// <para/>
			/// This collection can be modified by provider.
			/// </remarks>
			public HashSet<string> ExtraAttributes
			{
				get { return this.extraAttributes; }
			}

			/// <summary>
			/// Gets the set that contains Adaxes attributes that are extending 
			/// and should be fetched as explicitly requested 
			/// without additional attributes to filter search results. 
			/// </summary>
			/// <remarks>
			/// The attributes names should be compared case insensetively.
			/// <para/>
			/// This collection can be modified by provider.
			/// </remarks>
			public HashSet<string> ExtendingAttributes
			{
				get { return this.extendingAttributes; }
			}

			/// <summary>
			/// Gets the set that contains extra Adaxes attributes that are extending
			/// and should be fetched to filter search results but are not explicitly requested.
			/// </summary>
			/// <remarks>
			/// The attributes names should be compared case insensetively.
			/// <para/>
			/// This collection can be modified by provider.
			/// </remarks>
			public HashSet<string> ExtraExtendingAttributes
			{
				get { return this.extraExtendingAttributes; }
			}

			/// <summary>
			/// Gets the information about the server the search is performed on.
			/// </summary>
			public NtdsServerInfo ServerInfo
			{
				get { return this.serverInfo; }
			}

			/// <summary>
			/// Gets the path of the search base object.
			/// </summary>
			public AdsPath BaseObjectPath
			{
				get { return this.baseObjectPath; }
			}

			/// <summary>
			/// Indicates whether the search working with the server backend container in cn=configuration container.
			/// </summary>
			public bool IsServerBackend
			{
				get { return this.serverInfo.RootDse.ServerKind == NtdsServerKind.Backend; }
			}

			public DirectorySearchResultFilter SearchResultFilter
			{
				get { return this.searchResultFilter; }
			}
		}

		#endregion

		// Plays role of cookie for fetching pages under cursor.
		private string connectionPinCookie;
		// Value is not null.
		private NtdsServerInfo serverInfo;
		private IDirectoryRequestErrorHandler errorHandler;
		private AdmDirectorySynchronization directorySynchronization;
		private bool tombstone;
		private byte[] pageControlCookie;
		private string extraFilter;

		protected DirectoryServerSourceBase(ClientContext clientContext,
			IDirectoryRequestErrorHandler errorHandler)
			: base(clientContext)
		{
			this.errorHandler = errorHandler;
		}

		/// <summary>
		/// The finalizer releases a pinned connection that was never disposed; otherwise the pool
		/// keeps it until its idle timeout.
		/// </summary>
		~DirectoryServerSourceBase()
		{
			EnsureConnectionUnpinned();
		}

		#region IDirectorySynchronizationCapability Members

		public AdmDirectorySynchronization DirectorySynchronization
		{
			get { return this.directorySynchronization; }
			set { this.directorySynchronization = value; }
		}

		#endregion

		#region TombstoneSearchCapability Members

		public bool Tombstone
		{
			get { return this.tombstone; }
			set { this.tombstone = value; }
		}

		#endregion

		public string ExtraFilter
		{
			set { this.extraFilter = value; }
			get { return this.extraFilter; }
		}

		public virtual DirectoryRequest HandleError(DirectoryRequest errorRequest, DirectoryException exception)
		{
			DirectoryRequest request = null;
			if (this.errorHandler != null)
			{
				request = this.errorHandler.HandleError(errorRequest, exception);
				if (request != null)
				{
					// The handler may retarget the request, for example after a referral; the base
					// path is moved to the new DN so that later pages and result paths use it.
					this.BaseObjectPath = new AdsPath(this.BaseObjectPath.Namespace, this.BaseObjectPath.Server, ((SearchRequest)request).DistinguishedName);
				}
			}
			return request;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				EnsureConnectionUnpinned();
			}
		}

		protected override void Fetch(SearchFetchingResultBuilder resultBuilder)
		{
			FetchSearchResultContext context = new FetchSearchResultContext(resultBuilder, this);
			//update context with artificial class providers
			if (ServerInfo.Schema.TryGetAttributeType("msExchRecipientTypeDetails") != null)
				context.ArtificialClassProviders.Add(ArtificialObjectClassProvider.MailboxClassProvider);

			try
			{
				SearchRequest request = BuildSearchRequest(context);

				//The following code should ensure the connection would not be dropped
				//when search is running with size limit that is less than expected number
				//of elements that match filter or when user closes search in the middle.
				//E.g. when search is performed with PropertyNamesOnly = true it fetches
				//1000 (default) objects in one request, while sizelimit is 10 and contnew 
				//would try to fetch next portion of data, but search result context was closed.
				//Connection will be closed after hitting LDAPConnectionOptions.IdleTimeout

				ILdapConnection connection;
				// A pinned connection from an earlier page is reused so that the server's paging
				// state is kept for the next page.
				if (this.connectionPinCookie != null)
				{
					connection = LdapConnectionPool.Instance.GetPinnedConnection(this.connectionPinCookie);
				}
				else
				{
					connection = CreateConnection();
				}

				using (connection)
				{
					SearchResponse response = LdapRequestHelper.SendDirectoryRequest(connection, request, ReferralChasing, ClientTimeout, this)
						as SearchResponse;

					ProcessSearchResponse(response, context);

					// The pin is taken after processing, because it depends on the cookie that was
					// just read from the response.
					if (this.connectionPinCookie == null && IsConnectionPinRequired(resultBuilder))
					{
						this.connectionPinCookie = LdapConnectionPool.Instance.PinConnection(connection);
					}
				}
			}
			catch (DirectoryException ex)
			{
				ProcessSearchResultException(ex, context);
			}
		}

		public override void Reset()
		{
			base.Reset();

			// Reset starts a new search, so the pin, the server information and the paging cookie
			// are all cleared; a stale cookie would otherwise resume the old search.
			EnsureConnectionUnpinned();

			this.serverInfo = null;
			this.pageControlCookie = null;
		}

		private NtdsServerInfo ServerInfo
		{
			get
			{
				// Server information is resolved lazily from the base path and cached until Reset;
				// the base path must be set and must include a server name.
				if (this.serverInfo == null)
				{
					if (this.BaseObjectPath == null)
					{
						throw new InvalidOperationException(
							AdsiStrings.ErrorSearchBaseObjectNotSpecified);
					}
					if (String.IsNullOrEmpty(this.BaseObjectPath.Server))
					{
						throw new InvalidOperationException(
							AdsiStrings.ErrorSearchAdsPathServerless);
					}

					this.serverInfo = ServerInfoFactory.GetServerInfo(this.BaseObjectPath.Server);
				}
				return this.serverInfo;
			}
		}

		protected virtual SearchRequest BuildSearchRequest(FetchSearchResultContext context)
		{
			string[] attributes = BuildAttributesToFetch(context);

			string baseObjectDN = LdapRequestHelper.ConvertToDistinguishedName(this.BaseObjectPath);
			string filter;
			if (string.IsNullOrEmpty(this.extraFilter))
				filter = Filter;
			else
				filter = "(&" + Filter + this.extraFilter + ")";

			// Each provider rewrites the filter in turn, so the order of the providers in the list
			// decides how the filters are nested.
			foreach (ArtificialObjectClassProvider provider in context.ArtificialClassProviders)
				filter = provider.UpdateLdapFilter(filter, this.tombstone);


			//attributetype list is cleared only when * is specified explicitly

			SearchRequest request =
					new SearchRequest(baseObjectDN, filter, SearchScope, attributes);
			request.Aliases = DerefAlias;

			if (this.DirectorySynchronization != null)
			{
				var control = new DirSyncRequestControl(this.DirectorySynchronization.GetCookie(),
					(DirectorySynchronizationOptions)(int)this.DirectorySynchronization.Options);
				AttachControlToRequest(request, control);
			}

			if (this.ExtendedDN != AdmExtendedDN.None)
			{
				ExtendedDNFlag flag = this.ExtendedDN == AdmExtendedDN.HexString ? 
					ExtendedDNFlag.HexString : ExtendedDNFlag.StandardString;

				ExtendedDNControl control = new ExtendedDNControl(flag);
				AttachControlToRequest(request, control);
			}

			// A saved cookie continues paging even when PageSize is 0; in that case the page size
			// is still copied onto the control.
			if (PageSize != 0 || this.pageControlCookie != null)
			{
				PageResultRequestControl control;
				if (this.pageControlCookie != null)
				{
					control = new PageResultRequestControl(this.pageControlCookie);
					control.PageSize = PageSize;
				}
				else
				{
					control = new PageResultRequestControl(PageSize);
				}

				AttachControlToRequest(request, control);
			}

			request.TypesOnly = PropertyNamesOnly;


			if (ReferralChasing == ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
			{
				DomainScopeControl control = new DomainScopeControl();
				AttachControlToRequest(request, control);
			}

			// check if ntSecurityDescriptor attribute is requested
			bool securityDescriptorRequested = false;
			foreach (string attributeName in PropertiesToLoad)
			{
				if (String.Equals(attributeName, "ntSecurityDescriptor", StringComparison.OrdinalIgnoreCase))
				{
					securityDescriptorRequested = true;
					break;
				}
			}

			if (securityDescriptorRequested)
			{
				// Included in filter to prevent bug in COM provider.
				// In some cases fetching of ntSecurityDescriptor attribute
				// in combination with the filter that contains not optimized
				// search will return error. Non-atomic attribute fetch
				// should fix the issue.
				SecurityDescriptorFlagControl control = new SecurityDescriptorFlagControl(this.SecurityMasks);
				AttachControlToRequest(request, control);
			}

			request.TimeLimit = ServerTimeLimit;
			request.SizeLimit = SizeLimit;

			if (Sort != null)
			{
				SortRequestControl control = new SortRequestControl(Sort.PropertyName, Sort.Direction == AdmSortDirection.Descending);
				AttachControlToRequest(request, control);
			}
			if (this.Tombstone)
			{
				ShowDeletedControl control = new ShowDeletedControl();
				AttachControlToRequest(request, control);
			}

			if (BaseObjectPath.PathType == AdsPathType.DotSeparated ||
				BaseObjectPath.PathType == AdsPathType.ObjectPath)
			{
				if (SearchScope == ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL ||
					SearchScope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
				{
					// Workaround for a bug in ADSI
					// PhantomRoot restores starting point if only child objects 
					// are to searched
					SearchOptionsControl control =
							new SearchOptionsControl(SearchOption.PhantomRoot);
					AttachControlToRequest(request, control);
				}
			}

			return request;
		}

		protected virtual void ProcessSearchResponse(SearchResponse response, FetchSearchResultContext context)
		{
			DirectoryControl[] controls = response.Controls;

			PageResultResponseControl pageResponseControl = null;
			DirSyncResponseControl dirSyncResponseControl = null;

			for (int i = 0; i < controls.Length; i++)
			{
				if (pageResponseControl == null)
				{
					pageResponseControl = controls[i] as PageResultResponseControl;
				}
				if (dirSyncResponseControl == null)
				{
					dirSyncResponseControl = controls[i] as DirSyncResponseControl;
				}
			}

			// The cookie is cleared before each response is read, so a response without a page
			// control, or with an empty cookie, ends paging; a stale cookie from the previous page
			// would otherwise be sent again.
			this.pageControlCookie = null;
			if (pageResponseControl != null)
			{
				this.pageControlCookie = pageResponseControl.Cookie;
				if (this.pageControlCookie.Length == 0)
					this.pageControlCookie = null;
			}

			bool searchCompleted = false;
			if (this.pageControlCookie == null)
			{
				searchCompleted = true;
			}

			AdmDirectorySynchronization directorySync = null;

			if (dirSyncResponseControl != null)
			{
				directorySync = new AdmDirectorySynchronization();
				directorySync.SetCookie(dirSyncResponseControl.Cookie);
				// DirSync can report more data even when paging is finished, so the search stays
				// incomplete until the server reports no more changes.
				if (dirSyncResponseControl.MoreData)
					searchCompleted = false;
			}
			if (directorySync != null)
				context.ResultBuilder.ResultDirectorySynchronization = directorySync;

			if (searchCompleted)
			{
				context.ResultBuilder.SetSearchIsCompleted();
			}

			//process results themselves
			AdmSearchResultFactory factory = AdmSearchResultFactory.CreateFactory(context);
			factory.CreateSearchResults(response.Entries);

			foreach (SearchResultReference reference in response.References)
			{
				context.ResultBuilder.AddSearchReference(new List<Uri>(reference.Reference).AsReadOnly());
			}
		}

		/// <summary>
		/// Gets the value indicating whether the connection should be pinned for paged
		/// search requests.
		/// </summary>
		/// <param name="resultBuilder">
		/// Instance that holds information about search results.
		/// </param>
		protected virtual bool IsConnectionPinRequired(SearchFetchingResultBuilder resultBuilder)
		{
			// A cookie of at most 8 bytes is taken to mean the next page has to be requested on
			// the same server, so the connection is pinned; a longer cookie or no cookie leaves
			// the connection unpinned.
			if (this.pageControlCookie != null &&
				this.pageControlCookie.Length <= 8)
			{
				// For DS_Server this means that operation should be
				// continued on the same server.
				return true;
			}

			return false;
		}

		internal void ResetPageControlCookie()
		{
			pageControlCookie = null;
		}

		private string[] BuildAttributesToFetch(FetchSearchResultContext context)
		{
			// An empty attribute list sends no attribute names, so the server returns its default
			// set of attributes.
			if (this.PropertiesToLoad.Count == 0)
			{
				return new string[0];
			}
			if (context.IsServerBackend)
			{
				//in the server backend all class the defining attributes 
				//are already available and pure LDAP attributes are used
				foreach (string attributeName in this.PropertiesToLoad)
					context.RequestedAttributes.Add(attributeName);

				if (this.SearchResultFilter != null)
				{
					foreach (string attributeName in this.SearchResultFilter.RequiredAttributes)
						context.RequestedAttributes.Add(attributeName);
				}

				//Also in the server backend all Adaxes attributes have adm- prefix
			}
			else
			{
				foreach (string attributeName in this.PropertiesToLoad)
				{
					if (IsAdaxesAttribute(attributeName))
						context.ExtendingAttributes.Add(attributeName);
					else
						context.RequestedAttributes.Add(attributeName);
				}

				if (this.SearchResultFilter != null)
				{
					foreach (string attributeName in this.SearchResultFilter.RequiredAttributes)
					{
						if (IsAdaxesAttribute(attributeName))
						{
							//don't add extra attribute if it was already fetched explicitly
							if (!context.ExtendingAttributes.Contains(attributeName))
								context.ExtraExtendingAttributes.Add(attributeName);
							
							//nothing to do else already contains the attribute in the list
						}
						else if (!context.RequestedAttributes.Contains(attributeName))
						{
							context.ExtraAttributes.Add(attributeName);
						}
					}
				}

				//If we fetch extending attributes then we have to add the object guid
				//to distinguish objects
				bool requestingExtendingAttributes = context.ExtendingAttributes.Count != 0 
														|| context.ExtraExtendingAttributes.Count != 0;

				//if the all attributes are specified the nobjectGuid is also requestedAttributes and fetched
				//If specific attributes are requested then explicitely specify whether it should be fetched
				bool allAttributesRequested = context.RequestedAttributes.Contains("*")
												|| context.RequestedAttributes.Contains("objectGuid");
				
				// Extending attributes are joined to their main objects by objectGuid, so it is
				// fetched as an extra attribute and later removed from the results, unless the
				// caller already asked for it or for "*".
				if (requestingExtendingAttributes && !allAttributesRequested)
				{
					context.ExtraAttributes.Add("objectGuid");
				}

				// Provider attributes are added only when objectClass is explicitly requested and
				// "*" is not, because with "*" every attribute is already returned.
				if (context.RequestedAttributes.Contains("objectClass") && !context.RequestedAttributes.Contains("*"))
				{
					//add artificial attributes required by providers if explicit list of attriburtes if requested
					//if "*" attributes specified explicitly we fetch all attributes anyway
					foreach (ArtificialObjectClassProvider provider in context.ArtificialClassProviders)
					{
						foreach (string attributeName in provider.RequiredProperties)
						{
							if (!context.RequestedAttributes.Contains(attributeName))
								context.ExtraAttributes.Add(attributeName);
						}
					}
				}
			}

			if (this.tombstone)
			{
				// isDeleted is added as a requested attribute, not an extra one, so it stays in
				// the results of a tombstone search.
				context.RequestedAttributes.Add("isDeleted");
			}

			// Requested attributes come first and extra attributes after them; the two sets never
			// share a name, because names already requested are not added again as extra.
			string[] attributes = new string[context.RequestedAttributes.Count + context.ExtraAttributes.Count];
			if (context.RequestedAttributes.Count > 0)
				context.RequestedAttributes.CopyTo(attributes);

			if (context.ExtraAttributes.Count > 0)
				context.ExtraAttributes.CopyTo(attributes, context.RequestedAttributes.Count);
			
			return attributes;
		}

		/// <summary>
		/// Defines whether the specified attribute should be Adaxes attribute or not.
		/// </summary>
		private bool IsAdaxesAttribute(string attributeName)
		{
			// An attribute counts as an Adaxes one only if it has the adm- prefix, exists in the
			// schema and its OID lies under the product's branch; an adm- name that is missing
			// from the schema is fetched as a plain LDAP attribute.
			if (!attributeName.StartsWith("adm-", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			NtdsAttributeType attributeType = ServerInfo.Schema.TryGetAttributeType(attributeName);
			if (attributeType == null)
			{
				return false;
			}

			return attributeType.ObjectIdentifier.StartsWith("1.3.6.1.4.1.15741.2.1",
				StringComparison.OrdinalIgnoreCase);
		}

		protected void AttachControlToRequest(SearchRequest request, DirectoryControl control)
		{
			// Every control is checked against the server's supported controls, so a search that
			// needs an unsupported option fails with NotSupportedException instead of quietly
			// ignoring the option.
			if (!ServerInfo.RootDse.SupportedControls.Contains(control.Type))
			{
				throw new NotSupportedException(string.Format(
					CultureInfo.CurrentCulture,
					AdsiStrings.ErrorControlNotSupportedTemplate,
					control,
					ServerInfo.DirectoryIdentifier));
			}
			request.Controls.Add(control);
		}

		private void ProcessSearchResultException(DirectoryException directoryException, FetchSearchResultContext context)
		{
			DirectoryOperationException operationException =
				directoryException as DirectoryOperationException;
			LdapException ldapException = directoryException as LdapException;
			if (operationException != null)
			{
				// Even a failed operation can carry entries and controls, such as the results
				// gathered before a size or time limit was hit, so they are processed before the
				// result code is checked.
				ProcessSearchResponse((SearchResponse)operationException.Response, context);

				// Processing nested exceptions if any
				// Some ADAM servers return time and size limits as nested operation exceptions.
				if (operationException.Response.ResultCode == ResultCode.SizeLimitExceeded)
				{
					context.ResultBuilder.SetSizeLimitIsExceeded();
					return;
				}
				else if (operationException.Response.ResultCode == ResultCode.TimeLimitExceeded)
				{
					context.ResultBuilder.SetTimeLimitIsExceeded();
					return;
				}
			}
			else if (ldapException != null)
			{
				// Some ADAM servers return the time limit exception being an LDAPEXCEPTION.
				// Bug in the LDAP control for .NET
				// LDAP_TIMEOUT
				if (ldapException.ErrorCode == 85)
				{
					context.ResultBuilder.SetTimeLimitIsExceeded();
					return;
				}
			}
			else
			{
				// Only operation and LDAP exceptions are translated; any other DirectoryException
				// is rethrown as it is.
				throw directoryException;
			}
			
			// Handling all other exceptions
			var comExceptionBuilder = new DirectoryErrorExceptionBuilder(directoryException, ServerInfo.DirectoryIdentifier.Server);
			DirectoryComException comException = comExceptionBuilder.CreateException();
			
			// ERROR_DS_NO_SUCH_OBJECT
			if (comException.ErrorCode == ComHresult.FromWin32(8240))
			{
				comException = new NoSuchObjectExceptionBuilder(this.BaseObjectPath).CreateException();
			}
			
			// BUG: AD returns success, not an error code, when the result set is empty (i.e. size
			// limit was reached and no entries were found).  .NET Framework converts this
			// into a null response.
			// http://support.microsoft.com/default.aspx?scid=kb;en-us;842258
			// ERROR_MORE_DATA
			if (comException.ErrorCode == ComHresult.FromWin32(234))
			{
				context.ResultBuilder.ResetSearchIsComplete();
				return;
			}
			
			throw comException;
		}

		private ILdapConnection CreateConnection()
		{
			ADS_AUTHENTICATION_ENUM authentication = ADS_AUTHENTICATION_ENUM.ADS_AUTHENTICATION_ENUM_MIN_VALUE;
			if (this.ClientContext != null)
			{
				authentication = this.ClientContext.AuthOptions;
			}

			try
			{
				return LdapConnectionPool.Instance.GetConnection(
					this.ServerInfo.DirectoryIdentifier,
					authentication,
					this.GetType().ToString());
			}
			catch (DirectoryException directoryException)
			{
				throw new DirectoryErrorExceptionBuilder(directoryException, this.ServerInfo.DirectoryIdentifier.Server).CreateException();
			}
		}

		private void EnsureConnectionUnpinned()
		{
			if (this.connectionPinCookie != null)
			{
				LdapConnectionPool.Instance.UnpinConnection(this.connectionPinCookie);
				this.connectionPinCookie = null;
			}
		}

		#region AdmSearchResultFactory class

		/// <summary>
		/// Creates Adaxes search result from LDAP search result.
		/// </summary>
		private abstract class AdmSearchResultFactory
		{
			private readonly FetchSearchResultContext context;

			/// <summary>
			/// Adds multiple domain objects to the anonymous set.
			/// </summary>
			/// <param name="searchResults">
			/// LDAP search results that should be converted and added to the Adaxes search results.
			/// </param>
			public abstract void CreateSearchResults(System.DirectoryServices.Protocols.SearchResultEntryCollection searchResults);

			private AdmSearchResultFactory(FetchSearchResultContext context)
			{
				this.context = context;
			}

			public static AdmSearchResultFactory CreateFactory(FetchSearchResultContext context)
			{
				// Without extending attributes, or on the server backend where adm- attributes are
				// stored on the object itself, the plain factory is enough.
				if (context.ExtendingAttributes.Count == 0
					&& context.ExtraExtendingAttributes.Count == 0)
				{
					return new PlainAdmSearchResultFactory(context);
				}
				else // requesting extending attributes
				{
					if (context.IsServerBackend)
						return new PlainAdmSearchResultFactory(context);

					return new ExtendingAttributesSearchResultFactory(context);
				}
			}

			#region Adaxes CustomProperties fetching methods

			/// <summary>
			/// Converts the specified LDAP search result into an equivalent Adaxes search result.
			/// </summary>
			/// <param name="entry">An instance of LDAP search result that should be converted.</param>
			/// <returns>
			/// An instance of Adaxes search result that was constructed from the specified LDAP search result.
			/// </returns>
			private AdmSearchResult ProcessResultEntry(SearchResultEntry entry)
			{
				AdmSearchResult searchResult = new AdmSearchResult(GetPathForDN(entry.DistinguishedName));

				foreach (DictionaryEntry attributeAndValues in entry.Attributes)
				{
					DirectoryAttribute attribute = (DirectoryAttribute)attributeAndValues.Value;
					string propertyName = AdsiHelper.GetAttributeDescription(attribute.Name);

					NtdsAttributeType attributeInfo = this.context.ServerInfo.Schema.TryGetAttributeType(propertyName);
					PropertyValueConverter valueConverter = null;
					if (attributeInfo != null)
					{
						valueConverter = PropertyValueConverter.GetConverter(propertyName, attributeInfo.NtdsAttributeSyntax.NtdsSyntax);
					}

					object[] attributeValues = new object[attribute.Count];
					for (int i = 0; i < attribute.Count; i++)
					{
						if (valueConverter == null)
						{
							attributeValues[i] = attribute[i];
						}
						else
						{
							try
							{
								attributeValues[i] = valueConverter.ConvertFromLdapSyntax(attribute[i]);
							}
							catch (Exception)
							{
								attributeValues[i] = attribute[i];
							}
						}
					}

					//if no schema FOUND we get type based on actual type
					//of the elements or fallback to the unknown type for empty collection.
					//We can caceh schema info somwhere if attributes type is really neppecessary.
					ADSTYPE type;
					if (attributeInfo == null)
					{
						if (attributeValues.Length == 0)
						{
							// Property has no values.
							type = ADSTYPE.ADSTYPE_UNKNOWN;
						}
						else
						{
							type = AdsType.GetAdsType(attributeValues[0]).Type;
						}
					}
					else
					{
						type = AdsType.ConvertSyntaxToAdsType(
							attributeInfo.NtdsAttributeSyntax.NtdsSyntax);
					}

					// The same attribute can appear twice in one entry, so values are merged into
					// the existing property instead of adding a second one.
					if (searchResult.Properties.Contains(propertyName))
					{
						//It is possible that the attribute requested
						//to filter search results was fetched explicitly.
						for (int j = 0; j < attributeValues.Length; ++j)
						{
							searchResult.Properties[propertyName].Values.Add(attributeValues[j]);
						}
					}
					else
					{
						searchResult.Properties.Add(
							new AdmSearchResultProperty(propertyName, type, attributeValues));
					}
				}

				if (searchResult.Properties.Contains("objectClass")
					&& context.ArtificialClassProviders.Count > 0)
				{
					AdmSearchResultProperty classProperty = searchResult.Properties["objectClass"];
					foreach(ArtificialObjectClassProvider provider in context.ArtificialClassProviders)
					{
						provider.ProcessSearchResult(classProperty, searchResult);
					}
				}

				return searchResult;
			}

			private void TryAddSearchResult(AdmSearchResult searchResult)
			{
				DirectorySearchResultFilter filter = this.context.SearchResultFilter;
				if (filter != null)
				{
					if (!filter.IsMatch(searchResult))
					{
						return;
					}
				}

				// Extra attributes are removed only after the filter has matched, because the
				// filter needs them to decide.
				RemoveExtraFetchedProperties(searchResult);
				context.ResultBuilder.AddSearchResult(searchResult);
			}

			private void RemoveExtraFetchedProperties(AdmSearchResult searchResult)
			{
				foreach (string attributeName in context.ExtraAttributes)
				{
					searchResult.Properties.Remove(attributeName);
				}
				foreach (string attributeName in context.ExtraExtendingAttributes)
				{
					searchResult.Properties.Remove(attributeName);
				}
			}

			private AdsPath GetPathForDN(string dn)
			{
				// LastIndexOf is required because an extended DN prefixes the bare DN with one or
				// more "<...>;" parts, e.g. "<GUID=...>;<SID=...>;CN=x,DC=y" yields "CN=x,DC=y";
				// taking the first match would leave the later parts in the DN.
				int ind = dn.LastIndexOf(">;", StringComparison.Ordinal);
					//caution! always LastIndexOF. It might contain isn nested structure
				string bareDN;
				if (ind != -1)
				{
					bareDN = dn.Substring(ind + 2);
				}
				else
				{
					bareDN = dn;
				}

				return new AdsPath(context.BaseObjectPath.Namespace,
					context.BaseObjectPath.Server,
					bareDN);
			}

			#endregion

			#region PlainAdmSearchResultFactory class

			/// <summary>
			/// Builds search results from the LDAP search without extra logic.
			/// </summary>
			private class PlainAdmSearchResultFactory : AdmSearchResultFactory
			{
				public PlainAdmSearchResultFactory(FetchSearchResultContext context)
					: base(context)
				{
				}

				public override void CreateSearchResults(SearchResultEntryCollection searchResults)
				{
					foreach (SearchResultEntry entry in searchResults)
					{
						var admSearchResult = ProcessResultEntry(entry);
						TryAddSearchResult(admSearchResult);
					}
				}
			}

			#endregion

			#region ExtendingAttributesSearchResultFactory class

			/// <summary>
			/// Constructs search results according to the supplied LDAP search response.
			/// </summary>
			private class ExtendingAttributesSearchResultFactory : AdmSearchResultFactory
			{
				public ExtendingAttributesSearchResultFactory(FetchSearchResultContext context)
					: base(context)
				{
				}

				public override void CreateSearchResults(SearchResultEntryCollection searchResults)
				{
					Dictionary<Guid, AdmSearchResult> admSearchResults = new Dictionary<Guid, AdmSearchResult>();

					foreach (SearchResultEntry entry in searchResults)
					{
						AdmSearchResult admSearchResult = ProcessResultEntry(entry);
						Guid? objectGuid = GetSearchResultGuidProperty(admSearchResult, "objectGuid");

						// Entries without a GUID cannot be extended, so they are added directly
						// without Adaxes attributes.
						if (!objectGuid.HasValue)
						{
							TryAddSearchResult(admSearchResult);
						}
						else if (admSearchResults.ContainsKey(objectGuid.Value))
						{
							//should never happen, unless user specifies objectGuid in attributes list 
							//to print and lets assume it is right.
							TryAddSearchResult(admSearchResult);
						}
						else
						{
							admSearchResults.Add(objectGuid.Value, admSearchResult);
						}
					}

					// All entries of the page are extended at once with one OR-filter query, not
					// one query per object.
					if (admSearchResults.Count > 0)
					{
						FetchAdaxesCustomAttributes(admSearchResults);
						foreach (KeyValuePair<Guid, AdmSearchResult> pair in admSearchResults)
						{
							AdmSearchResult admSearchResult = pair.Value;
							TryAddSearchResult(admSearchResult);
						}
					}
				}

				/// <summary>
				/// Fetches Adaxes custom attributes for objects.
				/// </summary>
				/// <param name="admSearchResults">
				/// A <see cref="IDictionary&lt;Guid, AdmSearchResult&gt;"/>, where the key is the object guid and the value is an instance of <see cref="AdmSearchResult"/>.
				/// </param>
				/// <remarks>
				/// This method fetches Adaxes extending attributes according to the AmdSearch.Properties collection. If attributes are specified then only attributes present in their list will be extended, else all custom attributes will be fetched for the objects in
				/// the administrated domain/forest.
				/// </remarks>
				private void FetchAdaxesCustomAttributes(IDictionary<Guid, AdmSearchResult> admSearchResults)
				{
					// The filter matches extending objects whose adm-ExtendingObjectGuid equals
					// any collected objectGuid.
					string filter = FilterBuilder.CreateOrred("adm-ExtendingObjectGuid", admSearchResults.Keys);

					try
					{
						using (ILdapConnection directoryConnection = LdapConnectionPool.Instance.GetConnection(
							BackendInfo.Current.DirectoryIdentifier,
							Interop.Adsi.ADS_AUTHENTICATION_ENUM.ADS_AUTHENTICATION_ENUM_MIN_VALUE,
							this.GetType().Name))
						{
							const int BatchSize = 500;
							byte[] cookie = null;

							#region Get extending objects and extend main objects with Adaxes attributes

							do
							{
								#region Request configuration

								SearchRequest request = new SearchRequest();
								request.DistinguishedName = BackendInfo.Current.ReplicatedPartition.ExtendingObjectsContainerPath.DN;
								request.Filter = filter;
								request.Scope = SearchScope.OneLevel;
								request.Attributes.AddRange(this.context.ExtendingAttributes.ToArray());
								request.Attributes.AddRange(this.context.ExtraExtendingAttributes.ToArray());
								//bind attribute to search result
								request.Attributes.Add("adm-ExtendingObjectGuid");

								PageResultRequestControl pageControl;
								if(cookie == null)
									pageControl = new PageResultRequestControl(BatchSize);
								else
									pageControl = new PageResultRequestControl(cookie);

								request.Controls.Add(pageControl);

								#endregion


								SearchResponse response = (SearchResponse)directoryConnection.SendRequest(request);
								System.DirectoryServices.Protocols.SearchResultEntryCollection extendedObjects = response.Entries;

								ProcessExtendingObjectSearchResults(admSearchResults, extendedObjects);
						
								#region Conitune fetch if needed

								//indicates wether to continue fetching data or not
								cookie = null;
								foreach (DirectoryControl control in response.Controls)
								{
									PageResultResponseControl pageResponseControl = control as PageResultResponseControl;
									if (pageResponseControl != null)
									{
										cookie = pageResponseControl.Cookie;
									}
								}

								#endregion
							} while (cookie != null && cookie.Length != 0);

							#endregion
						}
					}
					catch (DirectoryException ex)
					{
						var exceptionBuilder = new DirectoryErrorExceptionBuilder(ex, BackendInfo.Current.DirectoryIdentifier.Server);
						DirectoryComException comException = exceptionBuilder.CreateException();

						Logger.Log(Daldalio.Adaxes.MessageType.Error, Strings.ErrorFetchAdaxesCustomAttributes, comException);
					}
				}

				/// <summary>
				/// Processes search result for Adaxes custom attributes extending objects and
				/// extends the objects found by the search with their Adaxes extending attibutes.
				/// </summary>
				/// <param name="admSearchResults">Contains objects that should be extended with Adaxes custom attributes.</param>
				/// <param name="extendingObjectSearchResults">The seach result for custom attributes extending objects.</param>
				private void ProcessExtendingObjectSearchResults(
					IDictionary<Guid, AdmSearchResult> admSearchResults,
					SearchResultEntryCollection extendingObjectSearchResults)
				{
					if (extendingObjectSearchResults == null)
						return;

					foreach (SearchResultEntry entry in extendingObjectSearchResults)
					{
						AdmSearchResult admSearchResult = base.ProcessResultEntry(entry);
						Guid? extendedObjectGuid = GetSearchResultGuidProperty(admSearchResult, "adm-ExtendingObjectGuid");
						AdmSearchResult extendedObject;
						if (extendedObjectGuid.HasValue && admSearchResults.TryGetValue(extendedObjectGuid.Value, out extendedObject))
						{
							#region Add extending attributes

							foreach (string extendingAttribute in context.ExtendingAttributes)
							{
								AddExtendingAttributes(extendingAttribute, admSearchResult, extendedObject);
							}

							foreach (string extendingAttribute in context.ExtraExtendingAttributes)
							{
								AddExtendingAttributes(extendingAttribute, admSearchResult, extendedObject);
							}

							#endregion
						}
					}
				}

				/// <summary>
				/// Adds extending attriubtes for the main object to its result.
				/// </summary>
				/// <param name="extendingAttribute">The extending attribute that should be fetched.</param>
				/// <param name="extendingObjectAdmSearchResult">The result for the object that extends another object.</param>
				/// <param name="mainObjectAdmSearchResult">The result for the extended object.</param>
				private static void AddExtendingAttributes(
					string extendingAttribute,
					AdmSearchResult extendingObjectAdmSearchResult,
					AdmSearchResult mainObjectAdmSearchResult)
				{
					if (!extendingObjectAdmSearchResult.Properties.Contains(extendingAttribute))
						return;

					// A value that is already present on the main object is not overwritten, and
					// only the first extending object found for it adds the attribute.
					if (mainObjectAdmSearchResult.Properties.Contains(extendingAttribute))
						return;

					mainObjectAdmSearchResult.Properties.Add(extendingObjectAdmSearchResult.Properties[extendingAttribute]);
				}

				/// <summary>
				/// Tryes to convert the specified search result property to the <see cref="Guid"/>.
				/// </summary>
				private static Guid? GetSearchResultGuidProperty(AdmSearchResult searchResult, string propertyName)
				{
					if (!searchResult.Properties.Contains(propertyName))
					{
						return null;
					}

					try
					{
						byte[] memberGuidBytes = searchResult.Properties[propertyName].Value as byte[];
						if (memberGuidBytes == null)
						{
							return null;
						}

						// The value is expected to be the raw 16-byte binary form; any other
						// length makes the Guid constructor throw, and the catch turns that into
						// null so the entry is treated as having no GUID.
						return new Guid(memberGuidBytes);
					}
					catch(Exception)
					{
						return null;
					}
				}

			}
			#endregion
		}

		#endregion
	}
}
