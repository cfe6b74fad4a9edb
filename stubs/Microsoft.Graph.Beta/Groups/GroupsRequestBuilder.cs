// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /groups (Groups).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Groups
{
    public class GroupsRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.Groups.Delta.DeltaRequestBuilder Delta => new global::Microsoft.Graph.Beta.Groups.Delta.DeltaRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Groups.Item.GroupItemRequestBuilder this[string position]
        {
            get
            {
                var urlTplParams = new Dictionary<string, object>(PathParameters);
                urlTplParams.Add("group%2Did", position);
                return new global::Microsoft.Graph.Beta.Groups.Item.GroupItemRequestBuilder(urlTplParams, RequestAdapter);
            }
        }

        public GroupsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/groups{?%24count,%24expand,%24filter,%24select,%24top}", pathParameters)
        {
        }

        public GroupsRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/groups{?%24count,%24expand,%24filter,%24select,%24top}", rawUrl)
        {
        }

        public async Task<global::Microsoft.Graph.Beta.Models.GroupCollectionResponse> GetAsync(Action<RequestConfiguration<GroupsRequestBuilder.GroupsRequestBuilderGetQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            var requestInfo = ToGetRequestInformation(requestConfiguration);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.GroupCollectionResponse>(requestInfo, global::Microsoft.Graph.Beta.Models.GroupCollectionResponse.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<GroupsRequestBuilder.GroupsRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public async Task<global::Microsoft.Graph.Beta.Models.Group> PostAsync(global::Microsoft.Graph.Beta.Models.Group body, Action<RequestConfiguration<DefaultQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            _ = body ?? throw new ArgumentNullException(nameof(body));
            var requestInfo = new RequestInformation(Method.POST, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            requestInfo.SetContentFromParsable(RequestAdapter, "application/json", body);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.Group>(requestInfo, global::Microsoft.Graph.Beta.Models.Group.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public GroupsRequestBuilder WithUrl(string rawUrl)
        {
            return new GroupsRequestBuilder(rawUrl, RequestAdapter);
        }

        /// <summary>
        /// Unlike this stub, the real generated class also has Orderby and Search properties, and
        /// the real /groups template lists $orderby and $search. A list request made with this stub
        /// cannot sort or search.
        /// </summary>
        public class GroupsRequestBuilderGetQueryParameters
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
