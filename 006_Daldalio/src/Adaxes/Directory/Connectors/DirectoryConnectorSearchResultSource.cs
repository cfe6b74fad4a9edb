/*
 * Runs LDAP searches for a directory connector and turns each reply into search results. Each
 * Fetch call builds a SearchRequest from the inherited search settings and any DirSync, paging,
 * sort, attribute-scoped-query or VLV controls. It sends the request over a pooled or pinned
 * connection and passes the SearchResponse to ProcessSearchResponse, which keeps the paging cookie
 * for the next call. The nested FetchSearchResultContext chooses the attributes to request and the
 * calculated-attribute handlers to run. A result factory converts entries, joins values from
 * extending objects in the backend directory, runs the handlers, then filters and trims each
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Connectors.OnPremise.Search;
using Daldalio.Adaxes.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <inheritdoc cref="DirectoryConnectorSearchResultSource"/>
    abstract class DirectoryConnectorSearchResultSource :
        SearchResultSource,
        IDirectorySynchronizationCapability,
        ITombstoneSearchCapability,
        IVlvSearchCapability,
        IAttributeScopeSearchCapability,
        IDirectoryObjectDNRecover
    {
        private readonly IDirectoryConnector connector;
        private readonly DirectoryConnectorOperationContext operationContext;
        /// <summary>
        /// Non-null while a pooled connection is pinned so that later Fetch calls of a paged or VLV
        /// search reuse it. It is set after a response only when IsConnectionPinRequired agrees,
        /// and it is cleared by EnsureConnectionUnpinned from Reset, Dispose and the finalizer.
        /// </summary>
        private string connectionPinCookie;

        /// <inheritdoc cref="IDirectorySynchronizationCapability.DirectorySynchronization" />
        private AdmDirectorySynchronization directorySynchronization;

        /// <inheritdoc cref="ITombstoneSearchCapability.Tombstone" />
        private bool tombstone;

        /// <summary>
        /// Server paging cookie carried between Fetch calls. Null means either that no page was
        /// fetched yet or that the last reply had no further pages, because ProcessSearchResponse
        /// turns an empty cookie into null.
        /// </summary>
        private byte[] pageControlCookie;

        /// <inheritdoc cref="IVlvSearchCapability.VirtualListView" />
        private AdmDirectoryVirtualListView virtualListView;

        /// <inheritdoc cref="DirectoryConnectorSearchResultSource.AttributeScopeQuery" />
        private string attributeScopeQuery;

        /// <summary>Cached LDAP filter from criteria</summary>
        private string criteriaFilter;

        /// <summary>
        /// The base source receives the client context of the operation, so ClientContext later
        /// read by CreateConnection comes from operationContext.
        /// </summary>
        protected DirectoryConnectorSearchResultSource(IDirectoryConnector connector, DirectoryConnectorOperationContext operationContext) : base(operationContext.ClientContext)
        {
            this.connector = connector;
            this.operationContext = operationContext;
        }

        /// <summary>
        /// Releases a pin left behind when the object is collected without Dispose or Reset being
        /// called; otherwise the pool entry named by connectionPinCookie would stay pinned.
        /// </summary>
        ~DirectoryConnectorSearchResultSource()
        {
            EnsureConnectionUnpinned();
        }

        protected abstract NtdsServerInfo ServerInfo { get; }

        protected abstract CalculatedAttributeHandlerRegistry CalculatedAttributeHandlers { get; }

        /// <inheritdoc/>
        public AdmDirectorySynchronization DirectorySynchronization
        {
            get { return directorySynchronization; }
            set { directorySynchronization = value; }
        }

        /// <inheritdoc/>
        public bool Tombstone
        {
            get { return tombstone; }
            set { tombstone = value; }
        }

        /// <inheritdoc/>
        public string AttributeScopeQuery
        {
            get { return attributeScopeQuery; }
            set { attributeScopeQuery = value; }
        }

        /// <inheritdoc/>
        public AdmDirectoryVirtualListView VirtualListView
        {
            get { return virtualListView; }
            set { virtualListView = value; }
        }

        /// <inheritdoc cref="IDirectoryObjectDNRecover.GetObjectIdForDN" />
        public Guid? GetObjectIdForDN(string dn)
        {
            // Returns null when the operation context has no DN recover object, so callers must
            // handle a missing id.
            return operationContext.DNRecover?.GetObjectIdForDN(dn);
        }

        /// <inheritdoc cref="IDirectoryObjectDNRecover.NotifyDNChanged" />
        public void NotifyDNChanged(string originalDN, string newDN)
        {
            // The change is forwarded first and then mirrored locally, so a base path given as a
            // DN keeps pointing at the renamed object. A GUID or other path type is left as is,
            // and the DN match ignores case.
            var dnRecover = operationContext.DNRecover;
            dnRecover?.NotifyDNChanged(originalDN, newDN);

            // If base path is DN, update its value
            if (BaseObjectPath.PathType == AdsPathType.DN &&
                        StringComparer.OrdinalIgnoreCase.Equals(originalDN, BaseObjectPath.DN))
            {
                // The server part is kept and only the DN is replaced, so the next request built
                // by BuildBaseDN can use the new name.
                BaseObjectPath = new AdsPath(BaseObjectPath.Server, newDN);
            }
        }

        /// <summary>Reset cached LDAP filter between requests</summary>
        public override Criteria.Criteria Criteria
        {
            get { return base.Criteria; }
            set
            {
                base.Criteria = value;
                // Clearing the cached filter makes the next BuildSearchRequest call rebuild it
                // from the new criteria instead of reusing the filter built for the previous
                // criteria.
                criteriaFilter = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Base cleanup runs first, and the pin is released only on an explicit Dispose;
            // finalization releases it through the finalizer instead.
            base.Dispose(disposing);
            if (disposing)
            {
                EnsureConnectionUnpinned();
            }
        }

        /// <summary>
        /// Fetches one page or batch per call: build the request, pick the pinned connection if one
        /// exists or get a new one from the pool, send, process the response, and pin if later
        /// pages need the same connection. Only DirectoryException is routed to
        /// ProcessSearchResultException; a NotSupportedException from AttachControlToRequest leaves
        /// this method unchanged.
        /// </summary>
        protected override void Fetch(SearchFetchingResultBuilder resultBuilder)
        {
            var context = CreateFetchSearchResultContext(resultBuilder);

            try
            {
                // The request is built before a connection is taken, so an unsupported control or
                // a bad filter fails without touching the pool.
                var request = BuildSearchRequest(context);

                ILdapConnection connection;
                // A pinned connection is reused so that paging cookies and VLV context ids sent
                // back to the server match the connection that issued them.
                if (connectionPinCookie != null)
                {
                    connection = LdapConnectionPool.Instance.GetPinnedConnection(connectionPinCookie);
                }
                else
                {
                    connection = CreateConnection();
                }
                var directoryRequestErrorHandler = CreateDirectoryRequestErrorHandler();

                using (connection)
                {
                    var response = LdapRequestHelper.SendDirectoryRequest(
                            connection,
                            request,
                            (ReferralChasingOptions)ReferralChasing,
                            ClientTimeout,
                            directoryRequestErrorHandler
                    ) as SearchResponse;

                    // Response processing must come before the pin check, because it sets
                    // pageControlCookie and the result VLV state that IsConnectionPinRequired
                    // reads.
                    ProcessSearchResponse(response, context);

                    // Pin connection for the paging
                    if (connectionPinCookie == null && IsConnectionPinRequired(resultBuilder))
                    {
                        // The pin is taken only once per search and while the connection is still
                        // inside its using block.
                        connectionPinCookie = LdapConnectionPool.Instance.PinConnection(connection);
                    }
                }
            }
            catch (DirectoryException exc)
            {
                // Limit and timeout errors become flags on the result builder; a partial response
                // in the exception is still processed there.
                ProcessSearchResultException(exc, context);
            }
        }

        /// <summary>
        /// Asynchronous twin of Fetch with the same steps and pinning rules; only the send honours
        /// the cancellation token. Changes to one of the two methods must be made in the other as
        /// well.
        /// </summary>
        protected override async Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
        {
            var context = CreateFetchSearchResultContext(resultBuilder);

            try
            {
                var request = BuildSearchRequest(context);

                ILdapConnection connection;
                if (connectionPinCookie != null)
                {
                    connection = LdapConnectionPool.Instance.GetPinnedConnection(connectionPinCookie);
                }
                else
                {
                    connection = CreateConnection();
                }
                var directoryRequestErrorHandler = CreateDirectoryRequestErrorHandler();

                using (connection)
                {
                    var response = await LdapRequestHelper.SendDirectoryRequestAsync(
                        connection,
                        request,
                        (ReferralChasingOptions)ReferralChasing,
                        ClientTimeout,
                        directoryRequestErrorHandler,
                        cancellationToken) as SearchResponse;

                    ProcessSearchResponse(response, context);

                    // Pin connection for the paging
                    if (connectionPinCookie == null && IsConnectionPinRequired(resultBuilder))
                    {
                        connectionPinCookie = LdapConnectionPool.Instance.PinConnection(connection);
                    }
                }
            }
            catch (DirectoryException exc)
            {
                ProcessSearchResultException(exc, context);
            }
        }

        /// <summary>Resets current state of the result source</summary>
        public override void Reset()
        {
            // Reset drops the pin and the page cookie so the next Fetch starts a new search from
            // the first page. The cached criteria filter is kept, because only the Criteria setter
            // clears it.
            base.Reset();
            EnsureConnectionUnpinned();
            pageControlCookie = null;
        }

        protected IDirectoryConnector Connector
        {
            get { return connector; }
        }

        protected DirectoryConnectorOperationContext OperationContext
        {
            get { return operationContext; }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>Creates <see cref="FetchSearchResultContext">fetch search result context</see></summary>
        /// <param name="resultBuilder">Initialized result builderr</param>
        protected abstract FetchSearchResultContext CreateFetchSearchResultContext(SearchFetchingResultBuilder resultBuilder);

        protected abstract IDirectoryRequestErrorHandler CreateDirectoryRequestErrorHandler();

        /// <summary>
        /// Builds the request from the context's attribute list, the derived base DN and the cached
        /// filter, then adds controls in a fixed order: DirSync, paging, sort, attribute-scoped
        /// query and VLV. Each control goes through AttachControlToRequest, so a control the server
        /// does not advertise stops the whole request with NotSupportedException.
        /// </summary>
        protected virtual SearchRequest BuildSearchRequest(FetchSearchResultContext context)
        {
            var attributesToLoad = context.GetAttributesToLoad();
            var baseDN = BuildBaseDN(context);

            // Build the filter only for the first request
            if (criteriaFilter == null)
            {
                // Later pages reuse this string, which keeps the filter the same across all pages
                // of one paged search.
                criteriaFilter = BuildSearchFilter(context);
            }
            var filter = criteriaFilter;
            var request = new SearchRequest(
                    baseDN,
                    filter,
                    (System.DirectoryServices.Protocols.SearchScope)SearchScope,
                    attributesToLoad
            )
            {
                Aliases = (DereferenceAlias)DerefAlias
            };

            if (DirectorySynchronization != null)
            {
                // The cookie from the caller's DirectorySynchronization object is sent back to the
                // server. When DirSync reports more data, ProcessSearchResponse stores the new
                // cookie in the same object, so the next Fetch continues from there.
                var directorySynchronizationControl = new DirSyncRequestControl(
                    DirectorySynchronization.GetCookie(),
                    (DirectorySynchronizationOptions)(int)DirectorySynchronization.Options);
                AttachControlToRequest(request, directorySynchronizationControl);
            }

            // A paging control is added when a page size is set or a cookie from an earlier page
            // exists. For example, with PageSize 500 the first request carries a new control of
            // size 500; if the reply returns a non-empty cookie, the next request carries that
            // cookie and size 500; an empty cookie ends the paging.
            if (PageSize != 0 || pageControlCookie != null)
            {
                PageResultRequestControl pagingControl;
                if (pageControlCookie != null)
                {
                    pagingControl = new PageResultRequestControl(pageControlCookie)
                    {
                        PageSize = PageSize
                    };
                }
                else
                {
                    pagingControl = new PageResultRequestControl(PageSize);
                }
                AttachControlToRequest(request, pagingControl);
            }

            // Names only, server time limit and size limit come straight from the inherited search
            // settings on every page.
            request.TypesOnly = PropertyNamesOnly;
            request.TimeLimit = ServerTimeLimit;
            request.SizeLimit = SizeLimit;

            if (Sort != null)
            {
                // The second argument is the reverse-order flag, so only
                // AdmSortDirection.Descending sorts in reverse.
                var sortControl = new SortRequestControl(
                    Sort.PropertyName,
                    Sort.Direction == AdmSortDirection.Descending);
                AttachControlToRequest(request, sortControl);
            }

            // Apply AttributeScope Query only when it is explicitly set
            if (!string.IsNullOrEmpty(AttributeScopeQuery))
            {
                // Derived sources build the attribute-scoped query control, so its form depends on
                // the directory type.
                var asqControl = CreateAsqRequestControl(AttributeScopeQuery);

                AttachControlToRequest(request, asqControl);
            }

            // Apply Virtual List View when it is explicitly set
            if (VirtualListView != null)
            {
                // Before count, after count and offset select the window around the target row;
                // EstimateCount passes the caller's approximate total back to the server.
                var vlvControl = new VlvRequestControl(
                        VirtualListView.BeforeCount,
                        VirtualListView.AfterCount,
                        VirtualListView.Offset
                )
                {
                    EstimateCount = VirtualListView.ApproximateTotal,
                };

                if (!string.IsNullOrEmpty(VirtualListView.Target))
                {
                    // A non-empty Target switches positioning to a value match, sent as UTF-8
                    // bytes.
                    vlvControl.Target = Encoding.UTF8.GetBytes(VirtualListView.Target);
                }

                // The context id returned by the previous VLV reply lets the server continue the
                // same list.
                vlvControl.ContextId = VirtualListView.GetContext();

                AttachControlToRequest(request, vlvControl);
            }

            return request;
        }

        protected abstract string BuildBaseDN(FetchSearchResultContext context);
        protected abstract string BuildSearchFilter(FetchSearchResultContext context);

        /// <summary>
        /// True when either the on-premises or the Azure AD search source reports the attribute as
        /// one that must be named explicitly.
        /// </summary>
        internal static bool IsExplicitlySpecifiedOnlyAttribute(string name)
        {
            return OnPremiseSearchResultSource.IsExplicitlySpecifiedOnlyAttribute(name) ||
                   AzureADSearchResultSource.IsExplicitlySpecifiedOnlyAttribute(name);
        }

        /// <summary>
        /// Decides whether the connection used for this reply must stay pinned for the next Fetch.
        /// It reads state set by ProcessSearchResponse, so it is only meaningful right after that
        /// call.
        /// </summary>
        private bool IsConnectionPinRequired(SearchFetchingResultBuilder resultBuilder)
        {
            var cookie = pageControlCookie;
            // A pending page cookie of at most 8 bytes requires a pin; a longer cookie does not.
            if (cookie != null && cookie.Length <= 8)
            {
                return true;
            }

            // A VLV reply always requires a pin, so the next window request can present its
            // context id on the same connection.
            if (resultBuilder.ResultVirtualListView != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Registers handlers shared by all connectors: one extending-attribute handler for each
        /// custom attribute and each listed name, then the objectClass handler. Register ignores a
        /// name that is already present, so a name listed twice is registered once and a handler
        /// registered earlier by the caller is kept.
        /// </summary>
        protected static void AddCommonCalculatedAttributesHandlers(CalculatedAttributeHandlerRegistry registry)
        {
            var extendingAttributeNames = new List<string>();
            extendingAttributeNames.AddRange(AttributeNames.AdaxesCustomAttributes);
            extendingAttributeNames.Add("adm-TotpEnrollmentInfo");
            extendingAttributeNames.Add("adm-O365ObjectId");
            extendingAttributeNames.Add("adm-O365ExchangeObjectId");
            extendingAttributeNames.Add("adm-O365ExchangeRecipientType");
            extendingAttributeNames.Add("adm-O365ExchangeRecipientTypeDetails");
            extendingAttributeNames.Add("adm-O365LastKnownAssociatedTenantId");
            extendingAttributeNames.Add("adm-GroupMembershipType");
            extendingAttributeNames.Add("adm-GroupMembershipRulesXml");
            extendingAttributeNames.Add("adm-GroupMembershipLastUpdateDate");
            extendingAttributeNames.Add("adm-GroupMembershipLastUpdateDuration");
            extendingAttributeNames.Add("adm-GroupMembershipUpdateScheduleXml");
            extendingAttributeNames.Add("adm-ActionLog");
            extendingAttributeNames.Add("adm-ModificationLog");
            extendingAttributeNames.Add("adm-PasswordSelfServiceEnrollmentPolicyDN");
            extendingAttributeNames.Add("adm-PasswordSelfServiceUnblockTimestamp");

            foreach (var attributeName in extendingAttributeNames)
            {
                registry.Register(new ExtendingAttributeHandler(attributeName));
            }

            // The objectClass handler is the only one added here that is not explicit-only, so it
            // is also triggered when all properties ("*") are requested.
            registry.Register(new ObjectClassAttributeHandler());
        }

        protected void AttachControlToRequest(SearchRequest request, DirectoryControl control)
        {
            // The control is checked by its OID against the supportedControl list from the
            // server's RootDSE, so an unsupported control fails locally before any request is
            // sent.
            if (!ServerInfo.RootDse.SupportedControls.Contains(control.Type))
            {
                throw new NotSupportedException(string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorControlNotSupportedTemplate,
                    control,
                    ServerInfo.DirectoryIdentifier
                ));
            }

            request.Controls.Add(control);
        }

        protected abstract AsqRequestControl CreateAsqRequestControl(string attributeScopeQueryArg);

        /// <summary>
        /// Reads the paging and DirSync controls, records completion and DirSync state on the
        /// result builder, converts the entries through the factory, and finally records VLV state.
        /// It is also called from ProcessSearchResultException with a partial response.
        /// </summary>
        protected virtual void ProcessSearchResponse(SearchResponse response, FetchSearchResultContext context)
        {
            var controls = response.Controls;

            PageResultResponseControl pageResultResponseControl = null;
            DirSyncResponseControl directorySynchronizationResponseControl = null;

            // Only the first control of each type is kept if the server returns duplicates.
            foreach (var control in controls)
            {
                if (pageResultResponseControl == null)
                {
                    pageResultResponseControl = control as PageResultResponseControl;
                }
                if (directorySynchronizationResponseControl == null)
                {
                    directorySynchronizationResponseControl = control as DirSyncResponseControl;
                }
            }

            // The old cookie is cleared before reading the new one, so a reply without a paging
            // control ends the paging.
            pageControlCookie = null;
            if (pageResultResponseControl != null)
            {
                pageControlCookie = pageResultResponseControl.Cookie;
                if (pageControlCookie.Length == 0)
                {
                    pageControlCookie = null;
                }
            }

            // Completion starts from paging alone and can be overridden by DirSync below: a
            // DirSync reply with more data keeps the search open even if paging is finished.
            var searchIsCompleted = pageControlCookie == null;

            AdmDirectorySynchronization resultDirectorySynchronization = null;
            if (directorySynchronizationResponseControl != null)
            {
                // With more data pending, the new cookie goes back into the caller's object; only
                // the last DirSync reply produces a fresh result object holding the final cookie.
                if (directorySynchronizationResponseControl.MoreData)
                {
                    DirectorySynchronization?.SetCookie(directorySynchronizationResponseControl.Cookie);
                    searchIsCompleted = false;
                }
                else
                {
                    resultDirectorySynchronization = new AdmDirectorySynchronization();
                    resultDirectorySynchronization.SetCookie(directorySynchronizationResponseControl.Cookie);
                }
            }

            if (resultDirectorySynchronization != null)
            {
                context.ResultBuilder.ResultDirectorySynchronization = resultDirectorySynchronization;
            }

            if (searchIsCompleted)
            {
                context.ResultBuilder.SetSearchIsCompleted();
            }

            // Completion and DirSync state are set before the entries are added, so the builder
            // already knows whether this is the last batch when results arrive.
            var admSearchResultFactory = CreateSearchResultFactory(context);
            admSearchResultFactory.CreateSearchResults(response.Entries);

            // Only the first VLV reply control is used; its context id and target position become
            // the result view, and its presence later makes IsConnectionPinRequired pin the
            // connection.
            foreach (var control in controls)
            {
                if (control is VlvResponseControl vlvControl)
                {
                    context.ResultBuilder.ResultVirtualListView = new AdmDirectoryVirtualListView(vlvControl.ContextId)
                    {
                        ApproximateTotal = vlvControl.ContentCount,
                        Offset = vlvControl.TargetPosition
                    };
                    break;
                }
            }
        }

        protected abstract AdmSearchResultFactory CreateSearchResultFactory(FetchSearchResultContext context);

        /// <summary>
        /// Maps a failed search to builder flags or to a COM exception. An operation error first
        /// has its partial response processed, so entries returned before a size or time limit are
        /// kept. LDAP timeouts become a time-limit flag, and any other kind of DirectoryException
        /// is rethrown unchanged.
        /// </summary>
        protected virtual void ProcessSearchResultException(DirectoryException directoryException, FetchSearchResultContext context)
        {
            if (directoryException is DirectoryOperationException operationException)
            {
                // The cast assumes the failed request was a search, which holds because Fetch only
                // sends SearchRequest objects.
                ProcessSearchResponse((SearchResponse)operationException.Response, context);

                if (operationException.Response.ResultCode == ResultCode.SizeLimitExceeded)
                {
                    context.ResultBuilder.SetSizeLimitIsExceeded();
                    return;
                }
                if (operationException.Response.ResultCode == ResultCode.TimeLimitExceeded)
                {
                    context.ResultBuilder.SetTimeLimitIsExceeded();
                    return;
                }
            }
            else if (directoryException is LdapException ldapException)
            {
                if (ldapException.ErrorCode == 85)     // LDAP_TIMEOUT
                {
                    context.ResultBuilder.SetTimeLimitIsExceeded();
                    return;
                }
            }
            else
            {
                throw directoryException;
            }

            // Errors not handled above are converted to a COM exception that names the server.
            var directoryErrorExceptionBuilder = new DirectoryErrorExceptionBuilder(directoryException, ServerInfo.DirectoryIdentifier.Server);
            var comException = directoryErrorExceptionBuilder.CreateException();

            if (comException.ErrorCode == ComHresult.FromWin32(8240))     // ERROR_DS_NO_SUCH_OBJECT
            {
                // A missing object is reported against the base object path rather than the
                // server's generic error.
                comException = new NoSuchObjectExceptionBuilder(BaseObjectPath).CreateException();
            }

            if (comException.ErrorCode == ComHresult.FromWin32(234))     // ERROR_MORE_DATA
            {
                // This result code is not thrown; it marks the search as not complete so the
                // caller keeps fetching.
                context.ResultBuilder.ResetSearchIsComplete();
                return;
            }

            throw comException;
        }

        /// <summary>
        /// Gets a pooled connection for this source's directory using the client's authentication
        /// options, and turns pool failures into the same COM exceptions that search errors
        /// produce.
        /// </summary>
        protected ILdapConnection CreateConnection()
        {
            // Without a client context the default enum value (zero) is passed as the
            // authentication options.
            var adsAuthentication = default(ADS_AUTHENTICATION_ENUM);
            if (ClientContext != null)
            {
                adsAuthentication = ClientContext.AuthOptions;
            }

            try
            {
                return LdapConnectionPool.Instance.GetConnection(
                    ServerInfo.DirectoryIdentifier,
                    adsAuthentication,
                    GetType().ToString());
            }
            catch (DirectoryException exc)
            {
                throw new DirectoryErrorExceptionBuilder(exc, ServerInfo.DirectoryIdentifier.Server)
                    .CreateException();
            }
        }

        /// <summary>
        /// Unpins at most once, because the cookie is cleared right after the pool call; later
        /// calls from Reset, Dispose or the finalizer do nothing.
        /// </summary>
        void EnsureConnectionUnpinned()
        {
            if (connectionPinCookie != null)
            {
                LdapConnectionPool.Instance.UnpinConnection(connectionPinCookie);
                connectionPinCookie = null;
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>Fetch search context base class</summary>
        protected abstract class FetchSearchResultContext
        {
            private readonly SearchFetchingResultBuilder resultBuilder;
            private readonly Dictionary<string, string> requestedAttributes;
            private readonly HashSet<string> attributesToLoad;
            /// <summary>
            /// Created on first use, so HasExtendingAttributesToLoad can tell whether any extending
            /// object lookup is needed.
            /// </summary>
            private HashSet<string> extendingObjectAttributesToLoad;
            private readonly CalculatedAttributeHandlerRegistry calculatedAttributeHandlerRegistry;
            /// <summary>
            /// Holds the handlers chosen for this fetch, in the order their required properties
            /// were added; created lazily.
            /// </summary>
            private CalculatedAttributeHandlers calculatedAttributeHandlers;
            private readonly NtdsServerInfo serverInfo;
            private readonly AdsPath baseObjectPath;
            /// <summary>
            /// Must be set before objectClass or "*" is added, because the objectClass handler
            /// reads it while adding its required properties.
            /// </summary>
            private bool processArtificialMailboxes;
            private readonly CriteriaPostFilter postFilter;

            /// <summary>
            /// Captures the owner's server info, base path, post-filter, requested properties and
            /// handler registry once per fetch, so later changes on the owner do not affect this
            /// fetch.
            /// </summary>
            protected FetchSearchResultContext(
                SearchFetchingResultBuilder resultBuilder,
                DirectoryConnectorSearchResultSource owner)
            {
                this.resultBuilder = resultBuilder;

                this.serverInfo = owner.ServerInfo;
                this.baseObjectPath = owner.BaseObjectPath;
                this.postFilter = owner.Criteria?.PostFilter;

                // Keys are the names normalised by GetAttributeDescription and values are the
                // caller's spelling, compared without case. For example, "mail" followed by "Mail"
                // keeps one entry whose value is "mail". The extra slot leaves room for "*" or
                // "isDeleted".
                requestedAttributes = new Dictionary<string, string>(owner.PropertiesToLoad.Count + 1, StringComparer.OrdinalIgnoreCase);
                foreach (var attributeName in owner.PropertiesToLoad)
                {
                    var internalAttributeName = AdsiHelper.GetAttributeDescription(attributeName);

                    if (!requestedAttributes.ContainsKey(internalAttributeName))
                    {
                        requestedAttributes.Add(internalAttributeName, attributeName);
                    }
                }

                // No requested properties means all properties, which also turns off trimming in
                // RemoveExtraFetchedProperties.
                if (requestedAttributes.Count == 0)
                {
                    requestedAttributes.Add("*", "*");
                }

                // Tombstone searches always return isDeleted, so deleted objects can be told apart
                // from live ones.
                if (owner.Tombstone && !requestedAttributes.ContainsKey("isDeleted"))
                {
                    requestedAttributes.Add("isDeleted", "isDeleted");
                }

                // Starts empty; the LDAP attribute list is filled only through AddAttributeToLoad
                // and AddAttributeToLoadCore.
                attributesToLoad = new HashSet<string>(owner.PropertiesToLoad.Count + 1, StringComparer.OrdinalIgnoreCase);

                // Handlers come from the owner's registry, so a derived source controls which
                // attributes are calculated rather than read from LDAP.
                calculatedAttributeHandlerRegistry = owner.CalculatedAttributeHandlers;
            }

            /// <summary>Search result builder just for <see cref="DirectoryConnectorSearchResultSource"/>.</summary>
            public SearchFetchingResultBuilder ResultBuilder
            {
                get { return resultBuilder; }
            }

            /// <summary>Map with requested attributes. Key is attribute name, value is name normalized by <see cref="AdsiHelper.GetAttributeDescription"/>.</summary>
            public Dictionary<string, string> RequestedAttributes
            {
                get { return requestedAttributes; }
            }

            public abstract DirectoryType DirectoryType { get; }

            public NtdsServerInfo ServerInfo
            {
                get { return serverInfo; }
            }

            public AdsPath BaseObjectPath
            {
                get { return baseObjectPath; }
            }

            public bool ProcessArtificialMailboxes
            {
                get { return processArtificialMailboxes; }
                set { processArtificialMailboxes = value; }
            }

            public CriteriaPostFilter PostFilter
            {
                get { return postFilter; }
            }

            /// <summary>
            /// Returns an empty list when no handler was added, so callers can loop without a null
            /// check.
            /// </summary>
            public IList<CalculatedAttributeHandler> AddedCalculatedAttributeHandlers
            {
                get
                {
                    return calculatedAttributeHandlers != null ? calculatedAttributeHandlers.Handlers : Array.Empty<CalculatedAttributeHandler>();
                }
            }

            /// <summary>
            /// Routes a requested name either to the LDAP attribute list or to the matching
            /// calculated-attribute handler. A name with a handler is not sent to LDAP itself; only
            /// the properties the handler requires are. Null or empty names are ignored.
            /// </summary>
            public void AddAttributeToLoad(string attributeName, bool skipPropertyHandlers = false)
            {
                if (string.IsNullOrEmpty(attributeName))
                {
                    return;
                }

                if (!skipPropertyHandlers)
                {
                    // "*" loads every LDAP attribute and also adds the handlers that are not
                    // explicit-only, such as the objectClass handler.
                    if (StringComparer.OrdinalIgnoreCase.Equals(attributeName, "*"))
                    {
                        AddAttributeToLoadCore(attributeName);
                        foreach (var allPropertiesHandler in calculatedAttributeHandlerRegistry.GetAllPropertiesHandlers())
                        {
                            AddCalculatedAttributeHandler(allPropertiesHandler);
                        }
                        return;
                    }

                    var internalAttributeName = AdsiHelper.GetAttributeDescription(attributeName);

                    // Lookup uses the normalised name, so any spelling that normalises to a
                    // registered name selects the handler.
                    if (calculatedAttributeHandlerRegistry.TryGetHandler(internalAttributeName, out var handler))
                    {
                        AddCalculatedAttributeHandler(handler);
                        return;
                    }
                }

                // Reached for names without a handler or when handlers are skipped;
                // ObjectClassAttributeHandler uses the skip flag to load the real objectClass
                // attribute instead of selecting itself again.
                AddAttributeToLoadCore(attributeName);
            }

            public void AddAttributesToLoad(IEnumerable<string> attributeNames, bool skipPropertyHandlers = false)
            {
                foreach (var attributeName in attributeNames)
                {
                    AddAttributeToLoad(attributeName, skipPropertyHandlers);
                }
            }

            /// <summary>
            /// Adds a handler at most once per fetch. The name is reserved before the handler adds
            /// its required properties, so a handler that indirectly asks for its own name again
            /// stops at PreAdd instead of recursing.
            /// </summary>
            private void AddCalculatedAttributeHandler(CalculatedAttributeHandler handler)
            {
                calculatedAttributeHandlers ??= new();

                if (!calculatedAttributeHandlers.PreAdd(handler))
                {
                    return;
                }

                handler.AddRequiredProperties(this);

                // The handler is appended after its required properties, so handlers added by
                // those properties come earlier and run earlier in CalculateValues.
                calculatedAttributeHandlers.Add(handler);
            }

            /// <summary>
            /// Pairs a case-insensitive set of handler attribute names with the ordered list of
            /// handlers; a name is reserved by PreAdd before its handler is appended by Add.
            /// </summary>
            private class CalculatedAttributeHandlers
            {
                private readonly HashSet<string> attributeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                private readonly List<CalculatedAttributeHandler> handlers = new List<CalculatedAttributeHandler>();

                public IList<CalculatedAttributeHandler> Handlers
                {
                    get { return handlers; }
                }

                /// <summary>
                /// Returns false when a handler with the same attribute name was already reserved
                /// for this fetch.
                /// </summary>
                public bool PreAdd(CalculatedAttributeHandler handler)
                {
                    if (!attributeNames.Add(handler.AttributeName))
                    {
                        return false;
                    }

                    return true;
                }

                public void Add(CalculatedAttributeHandler handler)
                {
                    handlers.Add(handler);
                }
            }

            /// <summary>
            /// The array follows HashSet order, so attribute order in the request is not defined.
            /// </summary>
            public string[] GetAttributesToLoad()
            {
                return attributesToLoad.ToArray();
            }

            /// <summary>
            /// Names are kept case-insensitively; null or empty names are ignored and do not create
            /// the set.
            /// </summary>
            public void AddExtendingAttributeToLoad(string attributeName)
            {
                if (string.IsNullOrEmpty(attributeName))
                {
                    return;
                }

                extendingObjectAttributesToLoad ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                extendingObjectAttributesToLoad.Add(attributeName);
            }

            // ReSharper disable once UnusedMember.Global
            public bool HasExtendingAttributesToLoad()
            {
                // True once any non-empty extending attribute was added.
                return extendingObjectAttributesToLoad != null;
            }

            /// <summary>
            /// Returns an empty array when nothing was requested; the factory still adds
            /// adm-ExtendingObjectGuid to its backend query.
            /// </summary>
            public string[] GetExtendingAttributesToLoad()
            {
                if (extendingObjectAttributesToLoad == null)
                {
                    return Array.Empty<string>();
                }

                return extendingObjectAttributesToLoad.ToArray();
            }

            /// <summary>
            /// The post-filter sees the full result, including properties loaded only for handlers
            /// or filtering, before the result is trimmed and added.
            /// </summary>
            public virtual void TryAddSearchResult(AdmSearchResult searchResult)
            {
                if (postFilter != null && !postFilter.IsMatch(searchResult))
                {
                    return;
                }

                RemoveExtraFetchedProperties(searchResult);
                resultBuilder.AddSearchResult(searchResult);
            }

            /// <summary>
            /// Removes properties the caller did not request, walking backwards so RemoveAt does
            /// not skip items. It is skipped when all properties were requested, or when there is
            /// neither a post-filter nor any added handler.
            /// </summary>
            private void RemoveExtraFetchedProperties(AdmSearchResult searchResult)
            {
                if (postFilter == null && AddedCalculatedAttributeHandlers.Count == 0 || RequestedAttributes.ContainsKey("*"))
                {
                    return;
                }

                for (var index = searchResult.Properties.Count - 1; index >= 0; index--)
                {
                    if (!RequestedAttributes.ContainsKey(searchResult.Properties[index].Name))
                    {
                        searchResult.Properties.RemoveAt(index);
                    }
                }
            }

            // ReSharper disable once MemberCanBePrivate.Global
            protected virtual void AddAttributeToLoadCore(string attributeName)
            {
                // Derived contexts can override this to change how a plain LDAP attribute name is
                // recorded.
                attributesToLoad.Add(attributeName);
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>Search result factory for directory connectors</summary>
        protected abstract class AdmSearchResultFactory
        {
            private readonly FetchSearchResultContext context;

            /// <summary>
            /// Converts one batch of LDAP entries and passes each result to
            /// Context.TryAddSearchResult.
            /// </summary>
            public abstract void CreateSearchResults(SearchResultEntryCollection searchResultEntries);

            protected AdmSearchResultFactory(FetchSearchResultContext context)
            {
                this.context = context;
            }

            protected FetchSearchResultContext Context
            {
                get { return context; }
            }

            /// <summary>
            /// Builds one result from an LDAP entry: ignored attributes are skipped, each value is
            /// converted by the schema syntax of the normalised name, and properties that end up
            /// with the same name are merged.
            /// </summary>
            protected AdmSearchResult ProcessResultEntry(SearchResultEntry entry, IDirectoryServerInfo serverInfo)
            {
                // Create the result
                var searchResult = new AdmSearchResult(GetSearchResultPath(entry.DistinguishedName));

                // Process the result
                foreach (DictionaryEntry dictionaryEntry in entry.Attributes)
                {
                    var attribute = (DirectoryAttribute)dictionaryEntry.Value;

                    // Filter out attributes that should not be passed out
                    var internalAttributeName = AdsiHelper.GetAttributeDescription(attribute.Name);
                    // Ignored attributes never reach the result, even when the caller requested
                    // them.
                    if (AttributeNames.AttributesToIgnore.Contains(internalAttributeName))
                    {
                        continue;
                    }

                    var syntax = serverInfo.DirectorySchema.GetAttributeSyntax(internalAttributeName);

                    var convertedValues = new object[attribute.Count];

                    for (var i = 0; i < attribute.Count; i++)
                    {
                        // The raw value is stored first, so a failed conversion leaves the LDAP
                        // value in place.
                        convertedValues[i] = attribute[i];
                        try
                        {
                            convertedValues[i] = syntax.FromLdap(attribute[i]);
                        }
                        catch (System.Exception)
                        {
                            // Save value in raw
                            convertedValues[i] = attribute[i];
                        }
                    }

                    var adsType = syntax.AdsType.Type;
                    // With no known syntax the type is taken from the first converted value; an
                    // attribute with no values keeps ADSTYPE_UNKNOWN.
                    if (adsType == ADSTYPEENUM.ADSTYPE_UNKNOWN && convertedValues.Length > 0)
                    {
                        // No syntax for the exact attribute.
                        adsType = AdsType.GetAdsType(convertedValues[0]).Type;
                    }

                    // Derived factories may return null to drop a property or return a property
                    // renamed from the normalised name.
                    var property = CreateSearchResultProperty(internalAttributeName, adsType, convertedValues, entry);


                    if (property != null)
                    {
                        // When two LDAP attributes yield the same property name, values of the
                        // later one are appended to the existing property instead of being added
                        // as a second property.
                        if (searchResult.Properties.Contains(property.Name))
                        {
                            for (int i = 0; i < property.Values.Count; i++)
                            {
                                searchResult.Properties[property.Name].Values.Add(property.Values[i]);
                            }
                        }
                        else
                        {
                            searchResult.Properties.Add(property);
                        }
                    }
                }

                return searchResult;
            }

            protected abstract AdmSearchResultProperty CreateSearchResultProperty(string name, ADSTYPEENUM adsType, object[] values, SearchResultEntry rawEntry);
            protected abstract AdsPath GetSearchResultPath(string dn);

            /// <summary>
            /// Runs each added handler in order against a main result and its extending result,
            /// which may be null.
            /// </summary>
            protected void CalculateValues(AdmSearchResult searchResult, AdmSearchResult extendingSearchResult)
            {
                foreach (var handler in context.AddedCalculatedAttributeHandlers)
                {
                    handler.CalculateValues(searchResult, extendingSearchResult, context);
                }
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>Result factory base class for searches without extending attributes</summary>
        protected abstract class PlainAdmSearchResultFactoryBase : AdmSearchResultFactory
        {
            protected PlainAdmSearchResultFactoryBase(FetchSearchResultContext context) : base(context)
            {
            }

            /// <summary>
            /// Each entry is converted, given calculated values with no extending result, and
            /// offered to the context before the next entry is read.
            /// </summary>
            public override void CreateSearchResults(SearchResultEntryCollection searchResultEntries)
            {
                foreach (SearchResultEntry resultEntry in searchResultEntries)
                {
                    var admSearchResult = ProcessResultEntry(resultEntry, Context.ServerInfo);

                    CalculateValues(admSearchResult, null);

                    Context.TryAddSearchResult(admSearchResult);
                }
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>Result factory base class for searches with extending attributes</summary>
        protected abstract class ExtendingAttributesSearchResultFactoryBase : AdmSearchResultFactory
        {
            protected ExtendingAttributesSearchResultFactoryBase(FetchSearchResultContext context) : base(context)
            {
            }

            /// <summary>
            /// All entries are converted first so that one backend query can fetch extending
            /// objects for the whole batch; results are then added in the original entry order. An
            /// empty batch adds nothing.
            /// </summary>
            public override void CreateSearchResults(SearchResultEntryCollection searchResultEntries)
            {
                //create search results for the found entries in the same order
                var admSearchResults = new List<AdmSearchResult>(searchResultEntries.Count);
                foreach (SearchResultEntry resultEntry in searchResultEntries)
                {
                    var admResult = ProcessResultEntry(resultEntry, Context.ServerInfo);

                    admSearchResults.Add(admResult);
                }

                if (admSearchResults.Count > 0)
                {
                    // find and create extending search results for the corresponding
                    // main search results
                    FetchExtendingAttributes(admSearchResults);

                    foreach (var admSearchResult in admSearchResults)
                    {
                        Context.TryAddSearchResult(admSearchResult);
                    }
                }
            }

            /// <summary>
            /// Collects object GUIDs of the batch, reads the matching extending objects from the
            /// backend in pages, maps them by GUID and then runs the handlers. A backend failure is
            /// logged and not thrown, so results are still added, without extending values.
            /// </summary>
            private void FetchExtendingAttributes(List<AdmSearchResult> searchResults)
            {
                var objectGuids = new List<Guid>(searchResults.Count);
                foreach (var searchResult in searchResults)
                {
                    // RootDSE results are skipped here; results without an object GUID are skipped
                    // below. Both get a null extending result.
                    if (searchResult.AdsPath?.PathType == AdsPathType.RootDse)
                    {
                        // Extending attributes do not exist
                        continue;
                    }

                    var objectGUID = searchResult.GetObjectGuid();

                    if (objectGUID != null)
                    {
                        objectGuids.Add(objectGUID.Value);
                    }
                }

                // The map stays null when no result has a GUID, and
                // ProcessExtendingObjectSearchResults then passes null extending results.
                Dictionary<Guid, AdmSearchResult> map = null;
                if (objectGuids.Count > 0)
                {
                    map = new Dictionary<Guid, AdmSearchResult>(objectGuids.Count);

                    try
                    {
                        // The backend connection uses default authentication and is separate from
                        // the connection used by the main search.
                        using (var connection = LdapConnectionPool.Instance.GetConnection(
                            BackendInfo.Instance.DirectoryIdentifier,
                            default(ADS_AUTHENTICATION_ENUM),
                            GetType().Name
                        ))
                        {
                            byte[] pageSearchCookie = null;
                            do
                            {
                                // Extending objects are direct children of the backend container,
                                // matched by an OR filter over all GUIDs of the batch.
                                var searchRequest = new SearchRequest
                                {
                                    DistinguishedName = BackendInfo.Instance.ExtendingObjectsContainerPath.DN,
                                    Filter = FilterBuilder.CombineWithOr("adm-ExtendingObjectGuid", objectGuids),
                                    Scope = System.DirectoryServices.Protocols.SearchScope.OneLevel
                                };

                                searchRequest.Attributes.AddRange(Context.GetExtendingAttributesToLoad());
                                // The GUID attribute is always requested, because it is the key
                                // that links an extending object to its main result.
                                searchRequest.Attributes.Add("adm-ExtendingObjectGuid");

                                PageResultRequestControl pagingControl;
                                // The first page asks for 500 entries; later pages send back the
                                // cookie from the previous reply.
                                if (pageSearchCookie == null)
                                {
                                    pagingControl = new PageResultRequestControl(500);
                                }
                                else
                                {
                                    pagingControl = new PageResultRequestControl(pageSearchCookie);
                                }
                                searchRequest.Controls.Add(pagingControl);

                                var response = (SearchResponse)connection.SendRequest(searchRequest);
                                var entryCollection = response.Entries;

                                foreach (var extendingResult in CreateExtendingSearchResults(entryCollection))
                                {
                                    var extendingGuid = extendingResult.GetGuidValue("adm-ExtendingObjectGuid");
                                    if (extendingGuid != null)
                                    {
                                        // An extending object without the GUID attribute is
                                        // dropped; a later object with the same GUID replaces an
                                        // earlier one.
                                        map[extendingGuid.Value] = extendingResult;
                                    }
                                }

                                //check for the remaining pages and retrieve them if exists
                                pageSearchCookie = null;
                                // The loop repeats while the reply carries a non-empty paging
                                // cookie; a reply without a paging control ends it.
                                var controls = response.Controls;
                                foreach (var control in controls)
                                {
                                    if (control is PageResultResponseControl pageControl)
                                    {
                                        pageSearchCookie = pageControl.Cookie;
                                    }
                                }
                            } while (pageSearchCookie != null && pageSearchCookie.Length != 0);
                        }
                    }
                    catch (DirectoryException exc)
                    {
                        var comException = new DirectoryErrorExceptionBuilder(exc, BackendInfo.Instance.DirectoryIdentifier.Server)
                            .CreateException();

                        // The error is logged with the converted exception and the search goes on
                        // with whatever extending objects were read.
                        Logger.Log(1015, new LogMessageOptions { Exception = comException });
                    }
                }
                ProcessExtendingObjectSearchResults(searchResults, map);
            }

            /// <summary>
            /// Converts extending entries and rewrites backend DN attributes, which hold object
            /// GUIDs as 16-byte values, into DNs in the managed directories. Values that cannot be
            /// resolved are removed, and a property left with no values is dropped.
            /// </summary>
            private List<AdmSearchResult> CreateExtendingSearchResults(SearchResultEntryCollection entryCollection)
            {
                Dictionary<Guid, string> map = null;

                var searchResults = new List<AdmSearchResult>(entryCollection.Count);
                foreach (var entry in entryCollection)
                {
                    var result = ProcessExtendingResultEntry((SearchResultEntry)entry);
                    searchResults.Add(result);

                    foreach (var property in result.Properties)
                    {
                        // Each 16-byte value is entered in the map with a null DN, which marks it
                        // as unresolved for ConvertObjectGuidsToDNs; other values are left for the
                        // rewrite pass.
                        if (AttributeNames.BackendDNAttributes.Contains(property.Name))
                        {
                            map ??= new Dictionary<Guid, string>();

                            foreach (var value in property.Values)
                            {
                                // Backend DN attributes always contain GUIDs
                                if (value is byte[] bytes && bytes.Length == 16)
                                {
                                    var id = new Guid(bytes);
                                    map[id] = null;
                                }
                            }
                        }
                    }
                }

                // No backend DN attributes
                if (map == null || map.Count == 0)
                {
                    return searchResults;
                }

                // Fills the map in place; GUIDs that no forest resolves keep a null DN.
                ConvertObjectGuidsToDNs(map);

                foreach (var result in searchResults)
                {
                    for (var index = result.Properties.Count - 1; index >= 0; index--)
                    {
                        var property = result.Properties[index];
                        // Properties and values are walked backwards so RemoveAt during the walk
                        // does not skip items.
                        if (AttributeNames.BackendDNAttributes.Contains(property.Name))
                        {
                            // Convert DN GUID to ADSI encoding.
                            property.AdsType = ADSTYPEENUM.ADSTYPE_DN_STRING;

                            if (property.Values.Count != 0)
                            {
                                // Updates Values Collection
                                for (int valueIndex = property.Values.Count - 1; valueIndex >= 0; valueIndex--)
                                {
                                    var value = property.Values[valueIndex];
                                    // Values that are not 16-byte arrays cannot be resolved and
                                    // are removed.
                                    if (!(value is byte[] bytes) || bytes.Length != 16)
                                    {
                                        property.Values.RemoveAt(valueIndex);
                                        continue;
                                    }

                                    var id = new Guid(bytes);
                                    if (!map.TryGetValue(id, out var dn))
                                    {
                                        property.Values.RemoveAt(valueIndex);
                                        continue;
                                    }

                                    // A GUID that no managed forest resolved is removed rather
                                    // than left as raw bytes in a DN-string property.
                                    if (dn == null)
                                    {
                                        property.Values.RemoveAt(valueIndex);
                                        continue;
                                    }

                                    property.Values[valueIndex] = dn;
                                }

                                // A property whose values were all removed is dropped; a property
                                // that had no values to begin with is kept with the DN-string
                                // type.
                                if (property.Values.Count == 0)
                                {
                                    result.Properties.RemoveAt(index);
                                    continue;
                                }
                            }
                        }
                    }
                }

                return searchResults;
            }

            /// <summary>
            /// Converts an entry using the backend server's schema, with the same raw fallback and
            /// type inference as ProcessResultEntry but without ignored attributes, merging or
            /// derived property creation.
            /// </summary>
            private static AdmSearchResult ProcessExtendingResultEntry(SearchResultEntry entry)
            {
                var entryServerInfo = ServerInfoFactory.GetBackendServerInfo();
                var searchResult = new AdmSearchResult(new AdsPath(entryServerInfo.Server, entry.DistinguishedName));

                foreach (DictionaryEntry dictionaryEntry in entry.Attributes)
                {
                    var attribute = (DirectoryAttribute)dictionaryEntry.Value;
                    var attributeName = AdsiHelper.GetAttributeDescription(attribute.Name);
                    var syntax = entryServerInfo.DirectorySchema.GetAttributeSyntax(attributeName);
                    var convertedValues = new object[attribute.Count];

                    for (var i = 0; i < attribute.Count; i++)
                    {
                        convertedValues[i] = attribute[i];
                        try
                        {
                            convertedValues[i] = syntax.FromLdap(attribute[i]);
                        }
                        catch (System.Exception)
                        {
                            // Save value in raw
                            convertedValues[i] = attribute[i];
                        }
                    }

                    var adsType = syntax.AdsType.Type;
                    if (adsType == ADSTYPEENUM.ADSTYPE_UNKNOWN && convertedValues.Length > 0)
                    {
                        // No syntax for the exact attribute.
                        adsType = AdsType.GetAdsType(convertedValues[0]).Type;
                    }

                    var property = new AdmSearchResultProperty(
                            attributeName,
                            adsType,
                            convertedValues);

                    searchResult.Properties.Add(property);
                }

                return searchResult;
            }

            /// <summary>
            /// Resolves unresolved GUIDs forest by forest: the forest of the base object's server
            /// first, then the other managed forests that have operating domains. Each forest is
            /// asked only for GUIDs still unresolved, and the search stops once none remain. For
            /// example, with three GUIDs, if the own forest resolves two, the next forest is
            /// queried for one.
            /// </summary>
            private void ConvertObjectGuidsToDNs(Dictionary<Guid, string> map)
            {
                var extendingResultForestPath = ServerInfoFactory.GetServerInfo(Context.BaseObjectPath.Server);

                var managedForests = ManagedDomainServices.AllManagedForests;
                var searchOrder = new List<ManagedForest>(managedForests.Length);

                // At first - the own forest
                if (ManagedDomainServices.TryGetManagedForest(extendingResultForestPath.ForestName, out var ownForest))
                {
                    // The own forest is skipped if it is not among the managed forests.
                    searchOrder.Add(ownForest);
                }

                // At second - trusted forests
                foreach (var forest in managedForests)
                {
                    // Forests whose operating domains are not known yet are not queried.
                    if (!StringComparer.OrdinalIgnoreCase.Equals(forest.Name, extendingResultForestPath.ForestName) &&
                        forest.HasOperatingDomains)  // Ignore in case configuration has not been read yet
                    {
                        searchOrder.Add(forest);
                    }
                }

                foreach (var forest in searchOrder)
                {
                    var unresolvedObjectGuids = GetUnresolvedObjectGuids(map);
                    if (unresolvedObjectGuids.Count == 0)
                    {
                        break;
                    }

                    // Each forest is queried through the connector of its own directory type.
                    var queries = DirectoryConnectorProvider.Instance.GetConnector(forest.DirectoryType).Queries;
                    var convertedResults = queries.ConvertToDNs(forest, unresolvedObjectGuids);

                    foreach (var entryPair in convertedResults)
                    {
                        // Resolved DNs overwrite the null markers, which removes those GUIDs from
                        // the next forest's query.
                        map[entryPair.Key] = entryPair.Value;
                    }
                }
            }

            /// <summary>
            /// A GUID counts as unresolved while its map value is null.
            /// </summary>
            private static List<Guid> GetUnresolvedObjectGuids(Dictionary<Guid, string> map)
            {
                var unresolvedObjectGuids = new List<Guid>(map.Count);
                foreach (var entryPair in map)
                {
                    if (entryPair.Value == null)
                    {
                        unresolvedObjectGuids.Add(entryPair.Key);
                    }
                }

                return unresolvedObjectGuids;
            }

            /// <summary>
            /// Pairs each main result with its extending result by object GUID and runs the
            /// handlers. The map is null when no GUIDs were collected, and a result without a match
            /// gets a null extending result.
            /// </summary>
            private void ProcessExtendingObjectSearchResults(List<AdmSearchResult> admSearchResults, Dictionary<Guid, AdmSearchResult> extendingSearchResults)
            {
                foreach (var searchResult in admSearchResults)
                {
                    AdmSearchResult extendingSearchResult = null;

                    if (extendingSearchResults != null)
                    {
                        var objectGUID = searchResult.GetObjectGuid();
                        if (objectGUID != null)
                        {
                            extendingSearchResults.TryGetValue(objectGUID.Value, out extendingSearchResult);
                        }
                    }

                    CalculateValues(searchResult, extendingSearchResult);
                }
            }
        }

        #region Calculated Attribute Handlers
        /// <summary>
        /// Base type of values computed after the LDAP read instead of being read directly: a
        /// handler asks for the properties it needs and later fills its attribute from the main and
        /// extending results.
        /// </summary>
        protected abstract class CalculatedAttributeHandler
        {
            public abstract string AttributeName { get; }

            /// <summary>
            /// Explicit-only handlers run only when their attribute is named; others also run when
            /// "*" is requested.
            /// </summary>
            public virtual bool ExplicitlySpecifiedOnly
            {
                get { return true; }
            }

            /// <summary>
            /// Called once per fetch when the handler is added, before the request is built.
            /// </summary>
            public abstract void AddRequiredProperties(FetchSearchResultContext context);

            /// <summary>
            /// Called once per result, after conversion and before the post-filter and trimming;
            /// extendingSearchResult may be null.
            /// </summary>
            public abstract void CalculateValues(
                    AdmSearchResult searchResult,
                    AdmSearchResult extendingSearchResult,
                    FetchSearchResultContext context);
        }

        /// <summary>
        /// Maps attribute names to handlers without case and keeps the handlers that "*" must
        /// trigger.
        /// </summary>
        protected class CalculatedAttributeHandlerRegistry
        {
            private readonly Dictionary<string, CalculatedAttributeHandler> map = new Dictionary<string, CalculatedAttributeHandler>(StringComparer.OrdinalIgnoreCase);
            private readonly List<CalculatedAttributeHandler> allPropertiesHandlers = new List<CalculatedAttributeHandler>();

            /// <summary>
            /// The first handler registered for a name wins; later ones with the same name are
            /// ignored.
            /// </summary>
            public virtual void Register(CalculatedAttributeHandler handler)
            {
                if (map.ContainsKey(handler.AttributeName))
                {
                    return;
                }

                map.Add(handler.AttributeName, handler);
                if (!handler.ExplicitlySpecifiedOnly)
                {
                    allPropertiesHandlers.Add(handler);
                }
            }

            public bool TryGetHandler(string attributeName, out CalculatedAttributeHandler handler)
            {
                return map.TryGetValue(attributeName, out handler);
            }

            public IList<CalculatedAttributeHandler> GetAllPropertiesHandlers()
            {
                return allPropertiesHandlers;
            }

            /// <summary>
            /// Unknown names count as not explicit-only.
            /// </summary>
            public bool ExplicitlySpecifiedOnly(string name)
            {
                if (!TryGetHandler(name, out var handler))
                {
                    return false;
                }
                return handler.ExplicitlySpecifiedOnly;
            }
        }

        // This is not protected because it is accessed in a static method
        private class ExtendingAttributeHandler : CalculatedAttributeHandler
        {
            private readonly string attributeName;

            public ExtendingAttributeHandler(string attributeName)
            {
                this.attributeName = attributeName;
            }

            public override string AttributeName
            {
                get { return attributeName; }
            }

            /// <summary>
            /// Asks the backend for the attribute on the extending object, using the caller's
            /// spelling if the attribute was requested and the handler's own name otherwise.
            /// </summary>
            public override void AddRequiredProperties(FetchSearchResultContext context)
            {
                if (!context.RequestedAttributes.TryGetValue(attributeName, out var requestedAttributeName))
                {
                    requestedAttributeName = attributeName;
                }

                context.AddExtendingAttributeToLoad(requestedAttributeName);
            }

            /// <summary>
            /// Copies the extending object's property into the main result. Nothing is copied when
            /// there is no extending result, when the extending result lacks the attribute, or when
            /// the main result already has it, so values read from the main directory take
            /// precedence.
            /// </summary>
            public override void CalculateValues(AdmSearchResult searchResult, AdmSearchResult extendingSearchResult, FetchSearchResultContext context)
            {
                // Check that the requested property was set
                if (extendingSearchResult == null || !extendingSearchResult.Properties.Contains(attributeName))
                {
                    return;
                }

                // Check that the search result does not contain another attribute with the same name
                if (searchResult.Properties.Contains(attributeName))
                {
                    return;
                }

                // The property object from the extending result is added as is.
                searchResult.Properties.Add(extendingSearchResult.Properties[attributeName]);
            }
        }

        /// <summary>
        /// Fills adm-DirectoryType from the value given at construction; no LDAP attributes are
        /// needed.
        /// </summary>
        protected class DirectoryTypeAttributeHandler : CalculatedAttributeHandler
        {
            private readonly DirectoryType directoryType;

            public DirectoryTypeAttributeHandler(DirectoryType directoryType)
            {
                this.directoryType = directoryType;
            }

            public override string AttributeName
            {
                get { return "adm-DirectoryType"; }
            }

            public override void AddRequiredProperties(FetchSearchResultContext context)
            {
            }

            public override void CalculateValues(AdmSearchResult searchResult, AdmSearchResult extendingSearchResult, FetchSearchResultContext context)
            {
                // The value is the integer of the DirectoryType enum passed to the constructor.
                searchResult.Properties.Add(new AdmSearchResultProperty("adm-DirectoryType", ADSTYPEENUM.ADSTYPE_INTEGER, new object[] { (int)directoryType }));
            }
        }

        /// <summary>
        /// Ensures objectClass is loaded and, when enabled, applies artificial mailbox processing
        /// to results that have objectClass.
        /// </summary>
        private class ObjectClassAttributeHandler : CalculatedAttributeHandler
        {
            public override string AttributeName
            {
                get { return "objectClass"; }
            }

            public override bool ExplicitlySpecifiedOnly
            {
                get { return false; }
            }

            public override void AddRequiredProperties(FetchSearchResultContext context)
            {
                // The skip flag sends objectClass straight to the LDAP list; without it the lookup
                // would find this handler again and the attribute would never be requested.
                context.AddAttributeToLoad("objectClass", true);
                // Artificial mailbox processing needs more properties, added through normal
                // handler lookup.
                if (context.ProcessArtificialMailboxes)
                {
                    context.AddAttributesToLoad(ArtificialMailboxHelper.GetAdditionalProperties());
                }
            }

            /// <summary>
            /// Results without objectClass are left untouched, even when artificial mailbox
            /// processing is on.
            /// </summary>
            public override void CalculateValues(AdmSearchResult searchResult, AdmSearchResult extendingSearchResult, FetchSearchResultContext context)
            {
                if (!searchResult.Properties.Contains("objectClass"))
                {
                    return;
                }

                // Artificial mailbox processing
                if (context.ProcessArtificialMailboxes)
                {
                    ArtificialMailboxHelper.ProcessSearchResult(searchResult.Properties["objectClass"], searchResult);
                }
            }
        }

        /// <summary>
        /// Exposes the adm-ManagedByListGuids values of the extending object under the name
        /// adm-ManagedByList.
        /// </summary>
        protected class AdmManagedByListAttributeHandler : CalculatedAttributeHandler
        {
            public override string AttributeName
            {
                get { return "adm-ManagedByList"; }
            }

            public override void AddRequiredProperties(FetchSearchResultContext context)
            {
                context.AddExtendingAttributeToLoad("adm-ManagedByListGuids");
            }

            /// <summary>
            /// Does nothing without an extending result holding the source property, or when the
            /// main result already has adm-ManagedByList.
            /// </summary>
            public override void CalculateValues(AdmSearchResult searchResult, AdmSearchResult extendingSearchResult, FetchSearchResultContext context)
            {
                if (extendingSearchResult == null || !extendingSearchResult.Properties.Contains("adm-ManagedByListGuids"))
                {
                    return;
                }

                if (searchResult.Properties.Contains("adm-ManagedByList"))
                {
                    return;
                }

                var foundProperty = extendingSearchResult.Properties["adm-ManagedByListGuids"];
                var values = new object[foundProperty.Values.Count];
                // The values are copied into a new array, so the new property does not share the
                // source's value collection.
                foundProperty.Values.CopyTo(values, 0);

                // The new property keeps the source property's ADSI type.
                var property = new AdmSearchResultProperty("adm-ManagedByList", foundProperty.AdsType, values);

                searchResult.Properties.Add(property);
            }
        }
        #endregion
    }
}
