// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /directory/deletedItems/graph.user (DirectoryNamespace.DeletedItems.GraphUser).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.GraphUser
{
    public class GraphUserRequestBuilder : BaseRequestBuilder
    {
        /// <summary>
        /// Unlike the Microsoft.Graph.Beta builder, this template and the query class below have no
        /// $orderby, $search or $skip. Only count, expand, filter, select and top reach the URL.
        /// </summary>
        public GraphUserRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directory/deletedItems/graph.user{?%24count,%24expand,%24filter,%24select,%24top}", pathParameters)
        {
        }

        public GraphUserRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/directory/deletedItems/graph.user{?%24count,%24expand,%24filter,%24select,%24top}", rawUrl)
        {
        }

        public async Task<global::Microsoft.Graph.Beta.Models.UserCollectionResponse> GetAsync(Action<RequestConfiguration<GraphUserRequestBuilder.GraphUserRequestBuilderGetQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            var requestInfo = ToGetRequestInformation(requestConfiguration);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.UserCollectionResponse>(requestInfo, global::Microsoft.Graph.Beta.Models.UserCollectionResponse.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<GraphUserRequestBuilder.GraphUserRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public GraphUserRequestBuilder WithUrl(string rawUrl)
        {
            return new GraphUserRequestBuilder(rawUrl, RequestAdapter);
        }

        public class GraphUserRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24count")]
            public bool? Count { get; set; }

            [QueryParameter("%24expand")]
            public string[] Expand { get; set; }

            [QueryParameter("%24filter")]
            public string Filter { get; set; }

            [QueryParameter("%24select")]
            public string[] Select { get; set; }

            [QueryParameter("%24top")]
            public int? Top { get; set; }
        }
    }
}
