// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /users/{user%2Did}/authentication/fido2Methods (Users.Item.Authentication.Fido2Methods).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Users.Item.Authentication.Fido2Methods
{
    public class Fido2MethodsRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.Users.Item.Authentication.Fido2Methods.Item.Fido2AuthenticationMethodItemRequestBuilder this[string position]
        {
            get
            {
                var urlTplParams = new Dictionary<string, object>(PathParameters);
                urlTplParams.Add("fido2AuthenticationMethod%2Did", position);
                return new global::Microsoft.Graph.Beta.Users.Item.Authentication.Fido2Methods.Item.Fido2AuthenticationMethodItemRequestBuilder(urlTplParams, RequestAdapter);
            }
        }

        public Fido2MethodsRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}/authentication/fido2Methods", pathParameters)
        {
        }

        public Fido2MethodsRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}/authentication/fido2Methods", rawUrl)
        {
        }
    }
}
