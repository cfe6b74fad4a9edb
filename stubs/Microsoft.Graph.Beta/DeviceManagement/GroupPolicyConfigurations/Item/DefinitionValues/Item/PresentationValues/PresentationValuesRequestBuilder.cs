// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /deviceManagement/groupPolicyConfigurations/{groupPolicyConfiguration%2Did}/definitionValues/{groupPolicyDefinitionValue%2Did}/presentationValues (DeviceManagement.GroupPolicyConfigurations.Item.DefinitionValues.Item.PresentationValues).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.DefinitionValues.Item.PresentationValues
{
    public class PresentationValuesRequestBuilder : BaseRequestBuilder
    {
        /// <summary>
        /// The template and query parameter class hold only $count, $expand, $filter, $select and
        /// $top. The generated client also has $orderby, $search and $skip for this collection.
        /// </summary>
        public PresentationValuesRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyConfigurations/{groupPolicyConfiguration%2Did}/definitionValues/{groupPolicyDefinitionValue%2Did}/presentationValues{?%24count,%24expand,%24filter,%24select,%24top}", pathParameters)
        {
        }

        public PresentationValuesRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyConfigurations/{groupPolicyConfiguration%2Did}/definitionValues/{groupPolicyDefinitionValue%2Did}/presentationValues{?%24count,%24expand,%24filter,%24select,%24top}", rawUrl)
        {
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<PresentationValuesRequestBuilder.PresentationValuesRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public class PresentationValuesRequestBuilderGetQueryParameters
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
