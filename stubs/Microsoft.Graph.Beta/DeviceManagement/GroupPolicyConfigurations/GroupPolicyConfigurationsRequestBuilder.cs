// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /deviceManagement/groupPolicyConfigurations (DeviceManagement.GroupPolicyConfigurations).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations
{
    public class GroupPolicyConfigurationsRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.GroupPolicyConfigurationItemRequestBuilder this[string position]
        {
            get
            {
                var urlTplParams = new Dictionary<string, object>(PathParameters);
                urlTplParams.Add("groupPolicyConfiguration%2Did", position);
                return new global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.GroupPolicyConfigurationItemRequestBuilder(urlTplParams, RequestAdapter);
            }
        }

        /// <summary>
        /// Only $count, $expand, $filter, $select and $top appear in this stub's template and query
        /// parameter class. The generated Microsoft Graph client also takes $orderby, $search and
        /// $skip for this collection, and they cannot be sent through this builder.
        /// </summary>
        public GroupPolicyConfigurationsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyConfigurations{?%24count,%24expand,%24filter,%24select,%24top}", pathParameters)
        {
        }

        public GroupPolicyConfigurationsRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyConfigurations{?%24count,%24expand,%24filter,%24select,%24top}", rawUrl)
        {
        }

        public async Task<global::Microsoft.Graph.Beta.Models.GroupPolicyConfigurationCollectionResponse> GetAsync(Action<RequestConfiguration<GroupPolicyConfigurationsRequestBuilder.GroupPolicyConfigurationsRequestBuilderGetQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            var requestInfo = ToGetRequestInformation(requestConfiguration);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.GroupPolicyConfigurationCollectionResponse>(requestInfo, global::Microsoft.Graph.Beta.Models.GroupPolicyConfigurationCollectionResponse.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<GroupPolicyConfigurationsRequestBuilder.GroupPolicyConfigurationsRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public GroupPolicyConfigurationsRequestBuilder WithUrl(string rawUrl)
        {
            return new GroupPolicyConfigurationsRequestBuilder(rawUrl, RequestAdapter);
        }

        public class GroupPolicyConfigurationsRequestBuilderGetQueryParameters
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
