/*
 * Fetches directory search results from backend servers with LDAP requests, supplying the
 * backend-specific pieces of the shared on-premise search. Each override provides one piece: the
 * server info, the calculated-attribute handlers, the fetch context, the result factory and the
 * base DN. A single static registry holding one objectGuid handler is shared by every instance.
 * That handler asks for the properties it needs before results load and then computes the value
 * from each loaded result.
 */
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.Search
{
    /// <summary>
    /// Uses LDAP requests to get search results from backend servers.
    /// </summary>
    internal class BackendSearchResultSource : OnPremiseSearchResultSourceBase
    {
        #region Calculated Attributes

        /// <summary>
        /// Built once for the type and returned by CalculatedAttributeHandlers, so every instance
        /// shares the same handler set.
        /// </summary>
        private static readonly CalculatedAttributeHandlerRegistry calculatedAttributeHandlers =
            CreateCalculatedAttributeHandlers();

        private static CalculatedAttributeHandlerRegistry CreateCalculatedAttributeHandlers()
        {
            var registry = new CalculatedAttributeHandlerRegistry();
            // objectGuid is the only calculated attribute registered, so no other attribute gets a
            // calculated value from this source.
            registry.Register(new ObjectGuidAttributeHandler());

            return registry;
        }

        /// <inheritdoc cref="BackendSearchResultSource" />
        private class ObjectGuidAttributeHandler : CalculatedAttributeHandler
        {
            /// <inheritdoc/>
            public override string AttributeName { get { return "objectGuid"; } }

            /// <inheritdoc/>
            public override bool ExplicitlySpecifiedOnly { get { return false; } }

            /// <inheritdoc/>
            public override void AddRequiredProperties(FetchSearchResultContext context)
            {
                // Passes true here, while CreateFetchSearchResultContext passes false when it
                // loads the requested attributes.
                context.AddAttributesToLoad(
                    ObjectGuidBackendHandler.PropertiesRequiredForCalculate,
                    true
                );
            }
            /// <inheritdoc/>
            public override void CalculateValues(
                AdmSearchResult searchResult,
                AdmSearchResult? extendingSearchResult,
                FetchSearchResultContext context)
            {
                // Relies on the properties added in AddRequiredProperties having been loaded into
                // searchResult.
                ObjectGuidBackendHandler.CalculateValue(searchResult);
            }
        }

        #endregion Calculated Attributes

        /// <inheritdoc cref="BackendSearchResultSource" />
        public BackendSearchResultSource(
            OnPremiseDirectoryConnector connector,
            DirectoryConnectorOperationContext operationContext
        ) : base(connector, operationContext)
        {

        }

        /// <inheritdoc/>
        protected override NtdsServerInfo ServerInfo
        {
            get
            {
                // Fetched from the factory on every access instead of being cached in the source.
                return ServerInfoFactory.GetBackendServerInfo();
            }
        }
        /// <inheritdoc/>
        protected override CalculatedAttributeHandlerRegistry CalculatedAttributeHandlers { get { return calculatedAttributeHandlers; } }

        /// <inheritdoc/>
        protected override FetchSearchResultContext CreateFetchSearchResultContext(SearchFetchingResultBuilder resultBuilder)
        {
            var context = new BackendFetchSearchResultContext(resultBuilder, this);
            // Starts the load list from the requested attribute values; any post-filter properties
            // are appended below.
            IEnumerable<string> requiredProperties = context.RequestedAttributes.Values;

            if (context.PostFilter != null)
            {
                // Appends the properties the post-filter needs, so the filter can be evaluated on
                // the loaded results.
                requiredProperties = requiredProperties.Concat(context.PostFilter.RequiredProperties);
            }
            context.AddAttributesToLoad(requiredProperties, false);

            return context;
        }
        /// <inheritdoc/>
        protected override AdmSearchResultFactory CreateSearchResultFactory(FetchSearchResultContext context)
        {
            // Results are built by the plain factory from the context prepared above.
            return new PlainAdmSearchResultFactory(context);
        }
        /// <inheritdoc/>
        protected override string BuildBaseDN(FetchSearchResultContext context)
        {
            // When the base object is given by GUID, the GUID is first converted to its native
            // form and then formatted as the search base.
            if (context.BaseObjectPath.PathType == AdsPathType.Guid)
            {
                return AdsPath.FormatGuid(
                    ObjectGuidBackendHandler.ToNativeObjectGuid(context.BaseObjectPath.Guid)
                );
            }

            return LdapRequestHelper.ConvertToDistinguishedName(this.BaseObjectPath);
        }

        /// <inheritdoc/>
        protected class BackendFetchSearchResultContext : FetchSearchResultContext
        {
            /// <inheritdoc/>
            public BackendFetchSearchResultContext(SearchFetchingResultBuilder resultBuilder, DirectoryConnectorSearchResultSource owner)
                : base(resultBuilder, owner)
            {

            }

            /// <inheritdoc/>
            public override DirectoryType DirectoryType { get { return DirectoryType.None; } }
        }
    }
}
