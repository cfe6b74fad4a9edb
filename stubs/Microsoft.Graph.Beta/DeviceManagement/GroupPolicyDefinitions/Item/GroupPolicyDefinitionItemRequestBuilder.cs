// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /deviceManagement/groupPolicyDefinitions/{groupPolicyDefinition%2Did} (DeviceManagement.GroupPolicyDefinitions.Item).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DeviceManagement.GroupPolicyDefinitions.Item
{
    public class GroupPolicyDefinitionItemRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyDefinitions.Item.Presentations.PresentationsRequestBuilder Presentations => new global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyDefinitions.Item.Presentations.PresentationsRequestBuilder(PathParameters, RequestAdapter);

        public GroupPolicyDefinitionItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyDefinitions/{groupPolicyDefinition%2Did}{?%24expand,%24select}", pathParameters)
        {
        }

        public GroupPolicyDefinitionItemRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyDefinitions/{groupPolicyDefinition%2Did}{?%24expand,%24select}", rawUrl)
        {
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<GroupPolicyDefinitionItemRequestBuilder.GroupPolicyDefinitionItemRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public class GroupPolicyDefinitionItemRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24expand")]
            public string[] Expand { get; set; }

            [QueryParameter("%24select")]
            public string[] Select { get; set; }
        }
    }
}
