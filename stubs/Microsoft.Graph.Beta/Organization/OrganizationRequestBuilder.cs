// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /organization (Organization).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Organization
{
    /// <summary>
    /// Sends GET /organization through the request adapter: GetAsync has ToGetRequestInformation
    /// apply the configured query options and an Accept header, then reads an
    /// OrganizationCollectionResponse. Unlike the library's builder, this stub's URL template and
    /// query options lack $orderby, $search and $skip.
    /// </summary>
    public class OrganizationRequestBuilder : BaseRequestBuilder
    {
        public OrganizationRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/organization{?%24count,%24expand,%24filter,%24select,%24top}", pathParameters)
        {
        }

        public OrganizationRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/organization{?%24count,%24expand,%24filter,%24select,%24top}", rawUrl)
        {
        }

        public async Task<global::Microsoft.Graph.Beta.Models.OrganizationCollectionResponse> GetAsync(Action<RequestConfiguration<OrganizationRequestBuilder.OrganizationRequestBuilderGetQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            var requestInfo = ToGetRequestInformation(requestConfiguration);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.OrganizationCollectionResponse>(requestInfo, global::Microsoft.Graph.Beta.Models.OrganizationCollectionResponse.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<OrganizationRequestBuilder.OrganizationRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public class OrganizationRequestBuilderGetQueryParameters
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
