// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the client's entry point. It sends every request through Microsoft.Graph.Core's request
// adapter (authentication, HTTP pipeline) on the beta endpoint, with Kiota's JSON serialization.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Azure.Core;
using Microsoft.Graph.Authentication;
using Microsoft.Graph.Core.Requests;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Authentication;
using Microsoft.Kiota.Abstractions.Store;
using Microsoft.Kiota.Serialization.Json;

namespace Microsoft.Graph.Beta
{
    public class GraphServiceClient : IBaseClient, IDisposable
    {
        private const string DefaultBaseUrl = "https://graph.microsoft.com/beta";

        private readonly Dictionary<string, object> PathParameters;

        public IRequestAdapter RequestAdapter { get; set; }

        public BatchRequestBuilder Batch => new BatchRequestBuilder(RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.UsersRequestBuilder Users => new global::Microsoft.Graph.Beta.Users.UsersRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Groups.GroupsRequestBuilder Groups => new global::Microsoft.Graph.Beta.Groups.GroupsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.DirectoryNamespace.DirectoryRequestBuilder Directory => new global::Microsoft.Graph.Beta.DirectoryNamespace.DirectoryRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.DirectoryObjects.DirectoryObjectsRequestBuilder DirectoryObjects => new global::Microsoft.Graph.Beta.DirectoryObjects.DirectoryObjectsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Organization.OrganizationRequestBuilder Organization => new global::Microsoft.Graph.Beta.Organization.OrganizationRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.ServicePrincipals.ServicePrincipalsRequestBuilder ServicePrincipals => new global::Microsoft.Graph.Beta.ServicePrincipals.ServicePrincipalsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.SubscribedSkus.SubscribedSkusRequestBuilder SubscribedSkus => new global::Microsoft.Graph.Beta.SubscribedSkus.SubscribedSkusRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Applications.ApplicationsRequestBuilder Applications => new global::Microsoft.Graph.Beta.Applications.ApplicationsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.DeviceManagement.DeviceManagementRequestBuilder DeviceManagement => new global::Microsoft.Graph.Beta.DeviceManagement.DeviceManagementRequestBuilder(PathParameters, RequestAdapter);

        public GraphServiceClient(TokenCredential tokenCredential, IEnumerable<string> scopes = null, string baseUrl = null)
            : this(new BaseGraphRequestAdapter(new AzureIdentityAuthenticationProvider(tokenCredential, null, null, scopes?.ToArray() ?? new string[0]), CreateOptions()), baseUrl)
        {
        }

        public GraphServiceClient(HttpClient httpClient, TokenCredential tokenCredential, IEnumerable<string> scopes = null, string baseUrl = null)
            : this(httpClient, new AzureIdentityAuthenticationProvider(tokenCredential, null, null, scopes?.ToArray() ?? new string[0]), baseUrl)
        {
        }

        public GraphServiceClient(HttpClient httpClient, IAuthenticationProvider authenticationProvider = null, string baseUrl = null)
            : this(new BaseGraphRequestAdapter(authenticationProvider ?? new AnonymousAuthenticationProvider(), CreateOptions(), httpClient: httpClient), baseUrl)
        {
        }

        public GraphServiceClient(IRequestAdapter requestAdapter, string baseUrl = null)
        {
            RequestAdapter = requestAdapter ?? throw new ArgumentNullException(nameof(requestAdapter));
            // Only the JSON writer and parser are registered here, while the library client also
            // registers text, form and multipart ones, so a body or response in another content
            // type finds no factory.
            ApiClientBuilder.RegisterDefaultSerializer<JsonSerializationWriterFactory>();
            ApiClientBuilder.RegisterDefaultDeserializer<JsonParseNodeFactory>();
            // A null or empty baseUrl always puts the beta default in place, overwriting any
            // BaseUrl the given adapter already had. The library client sets the default only when
            // the adapter's BaseUrl is empty.
            RequestAdapter.BaseUrl = string.IsNullOrEmpty(baseUrl) ? DefaultBaseUrl : baseUrl.TrimEnd('/');
            PathParameters = new Dictionary<string, object> { { "baseurl", RequestAdapter.BaseUrl } };
            // Models keep their values in a backing store: what a response brought counts as unchanged, so
            // a model sent back serializes only the values set since.
            RequestAdapter.EnableBackingStore(BackingStoreFactorySingleton.Instance);
        }

        private static GraphClientOptions CreateOptions()
        {
            return new GraphClientOptions
            {
                GraphServiceTargetVersion = "beta",
                GraphServiceLibraryClientVersion = typeof(GraphServiceClient).Assembly.GetName().Version?.ToString(),
            };
        }

        public void Dispose()
        {
            (RequestAdapter as IDisposable)?.Dispose();
        }
    }
}
