// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /groups/{group%2Did} (Groups.Item).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Groups.Item
{
    public class GroupItemRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.Groups.Item.Members.MembersRequestBuilder Members => new global::Microsoft.Graph.Beta.Groups.Item.Members.MembersRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Groups.Item.Owners.OwnersRequestBuilder Owners => new global::Microsoft.Graph.Beta.Groups.Item.Owners.OwnersRequestBuilder(PathParameters, RequestAdapter);

        public GroupItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/groups/{group%2Did}{?%24expand,%24select}", pathParameters)
        {
        }

        public GroupItemRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/groups/{group%2Did}{?%24expand,%24select}", rawUrl)
        {
        }

        public async Task<global::Microsoft.Graph.Beta.Models.Group> GetAsync(Action<RequestConfiguration<GroupItemRequestBuilder.GroupItemRequestBuilderGetQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            var requestInfo = ToGetRequestInformation(requestConfiguration);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.Group>(requestInfo, global::Microsoft.Graph.Beta.Models.Group.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<GroupItemRequestBuilder.GroupItemRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public async Task<global::Microsoft.Graph.Beta.Models.Group> PatchAsync(global::Microsoft.Graph.Beta.Models.Group body, Action<RequestConfiguration<DefaultQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            _ = body ?? throw new ArgumentNullException(nameof(body));
            var requestInfo = new RequestInformation(Method.PATCH, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            requestInfo.SetContentFromParsable(RequestAdapter, "application/json", body);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.Group>(requestInfo, global::Microsoft.Graph.Beta.Models.Group.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public class GroupItemRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24expand")]
            public string[] Expand { get; set; }

            [QueryParameter("%24select")]
            public string[] Select { get; set; }
        }
    }
}
