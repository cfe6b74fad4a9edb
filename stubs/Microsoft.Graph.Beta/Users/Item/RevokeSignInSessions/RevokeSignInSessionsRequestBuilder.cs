// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /users/{user%2Did}/revokeSignInSessions (Users.Item.RevokeSignInSessions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Users.Item.RevokeSignInSessions
{
    /// <summary>
    /// Unlike the library's builder, this stub has no ToPostRequestInformation or WithUrl, so it
    /// can only send the POST and read the response.
    /// </summary>
    public class RevokeSignInSessionsRequestBuilder : BaseRequestBuilder
    {
        public RevokeSignInSessionsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}/revokeSignInSessions", pathParameters)
        {
        }

        public RevokeSignInSessionsRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}/revokeSignInSessions", rawUrl)
        {
        }

        public async Task<global::Microsoft.Graph.Beta.Users.Item.RevokeSignInSessions.RevokeSignInSessionsPostResponse> PostAsRevokeSignInSessionsPostResponseAsync(Action<RequestConfiguration<DefaultQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            var requestInfo = new RequestInformation(Method.POST, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Users.Item.RevokeSignInSessions.RevokeSignInSessionsPostResponse>(requestInfo, global::Microsoft.Graph.Beta.Users.Item.RevokeSignInSessions.RevokeSignInSessionsPostResponse.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }
    }
}
