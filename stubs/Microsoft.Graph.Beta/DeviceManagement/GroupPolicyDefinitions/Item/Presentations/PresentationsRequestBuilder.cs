// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /deviceManagement/groupPolicyDefinitions/{groupPolicyDefinition%2Did}/presentations (DeviceManagement.GroupPolicyDefinitions.Item.Presentations).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DeviceManagement.GroupPolicyDefinitions.Item.Presentations
{
    public class PresentationsRequestBuilder : BaseRequestBuilder
    {
        /// <summary>
        /// The Microsoft.Graph.Beta builder's template and query class also accept $orderby,
        /// $search and $skip; this one has only count, expand, filter, select and top.
        /// </summary>
        public PresentationsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyDefinitions/{groupPolicyDefinition%2Did}/presentations{?%24count,%24expand,%24filter,%24select,%24top}", pathParameters)
        {
        }

        public PresentationsRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyDefinitions/{groupPolicyDefinition%2Did}/presentations{?%24count,%24expand,%24filter,%24select,%24top}", rawUrl)
        {
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<PresentationsRequestBuilder.PresentationsRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public class PresentationsRequestBuilderGetQueryParameters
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
