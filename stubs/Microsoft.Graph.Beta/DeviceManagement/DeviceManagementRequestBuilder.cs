// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /deviceManagement (DeviceManagement).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DeviceManagement
{
    public class DeviceManagementRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.DeviceManagement.DeviceConfigurations.DeviceConfigurationsRequestBuilder DeviceConfigurations => new global::Microsoft.Graph.Beta.DeviceManagement.DeviceConfigurations.DeviceConfigurationsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyCategories.GroupPolicyCategoriesRequestBuilder GroupPolicyCategories => new global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyCategories.GroupPolicyCategoriesRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.GroupPolicyConfigurationsRequestBuilder GroupPolicyConfigurations => new global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.GroupPolicyConfigurationsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyDefinitions.GroupPolicyDefinitionsRequestBuilder GroupPolicyDefinitions => new global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyDefinitions.GroupPolicyDefinitionsRequestBuilder(PathParameters, RequestAdapter);

        public DeviceManagementRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement", pathParameters)
        {
        }

        public DeviceManagementRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement", rawUrl)
        {
        }
    }
}
