// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /deviceManagement/groupPolicyConfigurations/{groupPolicyConfiguration%2Did} (DeviceManagement.GroupPolicyConfigurations.Item).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item
{
    public class GroupPolicyConfigurationItemRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.DefinitionValues.DefinitionValuesRequestBuilder DefinitionValues => new global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.DefinitionValues.DefinitionValuesRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.UpdateDefinitionValues.UpdateDefinitionValuesRequestBuilder UpdateDefinitionValues => new global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.UpdateDefinitionValues.UpdateDefinitionValuesRequestBuilder(PathParameters, RequestAdapter);

        public GroupPolicyConfigurationItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyConfigurations/{groupPolicyConfiguration%2Did}{?%24expand,%24select}", pathParameters)
        {
        }

        public GroupPolicyConfigurationItemRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyConfigurations/{groupPolicyConfiguration%2Did}{?%24expand,%24select}", rawUrl)
        {
        }

        public async Task<global::Microsoft.Graph.Beta.Models.GroupPolicyConfiguration> GetAsync(Action<RequestConfiguration<GroupPolicyConfigurationItemRequestBuilder.GroupPolicyConfigurationItemRequestBuilderGetQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            var requestInfo = ToGetRequestInformation(requestConfiguration);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.GroupPolicyConfiguration>(requestInfo, global::Microsoft.Graph.Beta.Models.GroupPolicyConfiguration.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<GroupPolicyConfigurationItemRequestBuilder.GroupPolicyConfigurationItemRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public class GroupPolicyConfigurationItemRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24expand")]
            public string[] Expand { get; set; }

            [QueryParameter("%24select")]
            public string[] Select { get; set; }
        }
    }
}
