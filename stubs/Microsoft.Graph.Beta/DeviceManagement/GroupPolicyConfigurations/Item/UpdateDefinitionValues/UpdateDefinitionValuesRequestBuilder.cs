// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /deviceManagement/groupPolicyConfigurations/{groupPolicyConfiguration%2Did}/updateDefinitionValues (DeviceManagement.GroupPolicyConfigurations.Item.UpdateDefinitionValues).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.UpdateDefinitionValues
{
    public class UpdateDefinitionValuesRequestBuilder : BaseRequestBuilder
    {
        public UpdateDefinitionValuesRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyConfigurations/{groupPolicyConfiguration%2Did}/updateDefinitionValues", pathParameters)
        {
        }

        public UpdateDefinitionValuesRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/deviceManagement/groupPolicyConfigurations/{groupPolicyConfiguration%2Did}/updateDefinitionValues", rawUrl)
        {
        }

        // The suite passes this call's cancellation token by the name "token".
        public async Task PostAsync(global::Microsoft.Graph.Beta.DeviceManagement.GroupPolicyConfigurations.Item.UpdateDefinitionValues.UpdateDefinitionValuesPostRequestBody body, Action<RequestConfiguration<DefaultQueryParameters>> requestConfiguration = default, CancellationToken token = default)
        {
            _ = body ?? throw new ArgumentNullException(nameof(body));
            var requestInfo = new RequestInformation(Method.POST, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            requestInfo.SetContentFromParsable(RequestAdapter, "application/json", body);
            await RequestAdapter.SendNoContentAsync(requestInfo, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), token).ConfigureAwait(false);
        }
    }
}
