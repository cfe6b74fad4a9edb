// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /users/{user%2Did} (Users.Item).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Users.Item
{
    /// <summary>
    /// This stub offers only these ten child builders plus GET and PATCH. The library's user item
    /// builder also has DeleteAsync, WithUrl, the ToPatchRequestInformation step and many more
    /// child paths.
    /// </summary>
    public class UserItemRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.Users.Item.AssignLicense.AssignLicenseRequestBuilder AssignLicense => new global::Microsoft.Graph.Beta.Users.Item.AssignLicense.AssignLicenseRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.Authentication.AuthenticationRequestBuilder Authentication => new global::Microsoft.Graph.Beta.Users.Item.Authentication.AuthenticationRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.ChangePassword.ChangePasswordRequestBuilder ChangePassword => new global::Microsoft.Graph.Beta.Users.Item.ChangePassword.ChangePasswordRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.DirectReports.DirectReportsRequestBuilder DirectReports => new global::Microsoft.Graph.Beta.Users.Item.DirectReports.DirectReportsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.LicenseDetails.LicenseDetailsRequestBuilder LicenseDetails => new global::Microsoft.Graph.Beta.Users.Item.LicenseDetails.LicenseDetailsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.Manager.ManagerRequestBuilder Manager => new global::Microsoft.Graph.Beta.Users.Item.Manager.ManagerRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.MemberOf.MemberOfRequestBuilder MemberOf => new global::Microsoft.Graph.Beta.Users.Item.MemberOf.MemberOfRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.OwnedObjects.OwnedObjectsRequestBuilder OwnedObjects => new global::Microsoft.Graph.Beta.Users.Item.OwnedObjects.OwnedObjectsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.Photo.PhotoRequestBuilder Photo => new global::Microsoft.Graph.Beta.Users.Item.Photo.PhotoRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.RevokeSignInSessions.RevokeSignInSessionsRequestBuilder RevokeSignInSessions => new global::Microsoft.Graph.Beta.Users.Item.RevokeSignInSessions.RevokeSignInSessionsRequestBuilder(PathParameters, RequestAdapter);

        public UserItemRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}{?%24expand,%24select}", pathParameters)
        {
        }

        public UserItemRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}{?%24expand,%24select}", rawUrl)
        {
        }

        public async Task<global::Microsoft.Graph.Beta.Models.User> GetAsync(Action<RequestConfiguration<UserItemRequestBuilder.UserItemRequestBuilderGetQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            var requestInfo = ToGetRequestInformation(requestConfiguration);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.User>(requestInfo, global::Microsoft.Graph.Beta.Models.User.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public RequestInformation ToGetRequestInformation(Action<RequestConfiguration<UserItemRequestBuilder.UserItemRequestBuilderGetQueryParameters>> requestConfiguration = default)
        {
            var requestInfo = new RequestInformation(Method.GET, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            return requestInfo;
        }

        public async Task<global::Microsoft.Graph.Beta.Models.User> PatchAsync(global::Microsoft.Graph.Beta.Models.User body, Action<RequestConfiguration<DefaultQueryParameters>> requestConfiguration = default, CancellationToken cancellationToken = default)
        {
            _ = body ?? throw new ArgumentNullException(nameof(body));
            var requestInfo = new RequestInformation(Method.PATCH, UrlTemplate, PathParameters);
            requestInfo.Configure(requestConfiguration);
            requestInfo.Headers.TryAdd("Accept", "application/json");
            requestInfo.SetContentFromParsable(RequestAdapter, "application/json", body);
            return await RequestAdapter.SendAsync<global::Microsoft.Graph.Beta.Models.User>(requestInfo, global::Microsoft.Graph.Beta.Models.User.CreateFromDiscriminatorValue, global::Microsoft.Graph.Beta.Models.ODataErrors.ODataError.ErrorMapping(), cancellationToken).ConfigureAwait(false);
        }

        public class UserItemRequestBuilderGetQueryParameters
        {
            [QueryParameter("%24expand")]
            public string[] Expand { get; set; }

            [QueryParameter("%24select")]
            public string[] Select { get; set; }
        }
    }
}
